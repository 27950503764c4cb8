/*
 * Drives the car upgrade screen through events: the view's clicks arrive as UI_CarUpgrade events,
 * each change goes to the server through an HTTPRequests call, and the matching completion event
 * updates a local copy of the deck and rebuilds the screen. Setup fills m_deck, m_slotCards and
 * m_cards from the previewed car's model, the player's decks and the owned cards, and the click
 * handlers read that state. Equipping takes three steps in order: a card click selects the card,
 * Use turns on slot choosing, and the next slot click sends the request. WaitServer and
 * ServerAnswered wrap each request, so the loading screen stays up until the answer and only
 * answers to this screen's own requests are acted on.
 */
using UnityEngine;
using System.Collections.Generic;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.UI.Tasks
{
    /// <summary>
    /// The car upgrade screen: the four skill card slots of the previewed car's model (locked past
    /// the deck size) and the collection of the player's skill cards for that model. A card shows
    /// its buttons: info, upgrade (when enough cards are owned), use or remove. Use then a slot
    /// equips it, remove unequips it, upgrade levels it up, and a locked slot expands the deck.
    /// </summary>
    public class CarUpgradeUITask : Task
    {
        /// <summary>
        /// The number of slots on screen and in m_deck; m_deckSize decides how many of them are
        /// unlocked.
        /// </summary>
        const int SLOT_COUNT = 4;

        CarUpgradeUIView m_view;

        /// <summary>
        /// The collection's cards keyed by card type, so a click event carrying a type finds its
        /// card; holds at most one card per type.
        /// </summary>
        Dictionary<SkillCardService.SkillCardsType, SkillCard> m_cards = new Dictionary<SkillCardService.SkillCardsType, SkillCard>();
        /// <summary>
        /// Cards built into the slots, kept only so ClearCards can destroy them.
        /// </summary>
        List<SkillCard> m_slotCards = new List<SkillCard>();

        SkillCardService.CarModelType m_carModel = SkillCardService.CarModelType.NONE;
        /// <summary>
        /// The sku in each slot, null or empty when the slot is empty; a local copy that the
        /// completion handlers change and hand back through SaveDeck.
        /// </summary>
        string[] m_deck = new string[SLOT_COUNT];
        /// <summary>
        /// How many slots are unlocked, counted from slot 0; with 2, slots 0 and 1 take cards and
        /// slots 2 and 3 show as locked.
        /// </summary>
        int m_deckSize;

        SkillCard m_selectedCard;
        /// <summary>
        /// Set by Use and cleared by the next slot click or card click, so a slot click equips only
        /// right after Use.
        /// </summary>
        bool m_isChoosingSlot;
        /// <summary>
        /// The slot of the use or remove request in flight, or -1 when there is none; the
        /// completion handlers read it.
        /// </summary>
        int m_pendingSlot = -1;
        /// <summary>
        /// True from WaitServer until ServerAnswered, while one of this screen's requests is
        /// waiting for its answer.
        /// </summary>
        bool m_isWaitingServer;

        public CarUpgradeUITask()
        {
            m_view = MainUiManager.Instance.GetUi<CarUpgradeUIView>(CarUpgradeUIView.UI_PREFAB_PATH);
            // The view may load its prefab later, so no screen state is built here; Show(true)
            // builds it each time the screen opens.
            m_view.Preload(OnPreload);

            ListenForEvent(EGameEvents.UI_CarUpgrade_OnCardClicked, OnCardClicked);
            ListenForEvent(EGameEvents.UI_CarUpgrade_OnUseCardClicked, OnUseCardClicked);
            ListenForEvent(EGameEvents.UI_CarUpgrade_OnEquipCardClicked, OnEquipCardClicked);
            ListenForEvent(EGameEvents.UI_CarUpgrade_OnRemoveButtonClicked, OnRemoveButtonClicked);
            ListenForEvent(EGameEvents.UI_CarUpgrade_OnUpgradeButtonClicked, OnUpgradeButtonClicked);
            ListenForEvent(EGameEvents.UI_CarUpgrade_OnUnlockSlotButtonClicked, OnUnlockSlotButtonClicked);

            ListenForEvent(EGameEvents.UI_CarUpgrade_OnInfoButtonClicked, OnInfoButtonClicked);
            ListenForEvent(EGameEvents.UI_CarUpgrade_OnInfoCloseButtonClicked, OnInfoCloseButtonClicked);
            ListenForEvent(EGameEvents.UI_CarUpgrade_OnGotSkillCardDetailPanelActive, OnGotSkillCardDetailPanelActive);
            ListenForEvent(EGameEvents.UI_CarUpgrade_OnSetSkillCardDetailPanelActive, OnSetSkillCardDetailPanelActive);
            ListenForEvent(EGameEvents.UI_CarUpgrade_OnOpenPhysicStatsPopup, OnOpenPhysicStatsPopup);
            ListenForEvent(EGameEvents.UI_CarUpgrade_OnClosePhysicStatsPopup, OnClosePhysicStatsPopup);
            ListenForEvent(EGameEvents.UI_CarUpgrade_OnGotPhysicInfoPanelActive, OnGotPhysicInfoPanelActive);

            // These events answer the requests that this screen and other code send;
            // ServerAnswered filters out answers to requests this screen did not send.
            ListenForEvent(EGameEvents.SEND_USE_SKILL_CARD_COMPLETE, OnUseSkillCardComplete);
            ListenForEvent(EGameEvents.SEND_UNREQUIP_SKILL_CARD_COMPLETE, OnUnequipSkillCardComplete);
            ListenForEvent(EGameEvents.SEND_UPGRADE_SKILL_CARD_COMPLETE, OnUpgradeSkillCardComplete);
            ListenForEvent(EGameEvents.EXPAND_CARD_DECK_STATUS, OnExpandCardDeckStatus);

            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_CARD_BUTTON, OnGetCardButtonMaskData);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_USE_BUTTON, OnGetUseButtonMaskData);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_STATS, OnGetStatsMaskData);

            ListenForEvent(EGameEvents.UI_DedicatedCar_Back, OnBackToPlatform);
            ListenForEvent(EGameEvents.UI_Tournament_BackToPlatform, OnBackToPlatform);
        }

        private void OnPreload()
        {
        }

        public override void Destroy()
        {
            base.Destroy();

            // The card objects are destroyed before the view that holds their parents.
            ClearCards();
            if (null != m_view)
            {
                m_view.Destroy();
            }
        }

        public override void Pause()
        {
            Visible = false;
        }

        public override void Resume()
        {
            Visible = true;
        }

        public override void Show(bool show)
        {
            if (show)
            {
                m_view.Initial();
                m_view.TransitionIn(null);
                Setup();
            }
            else
            {
                m_view.TransitionOut(null);
                // Destroys the card objects on hide; Setup builds them again on the next show.
                ClearCards();
            }
        }

        public override void Update(float deltaTime)
        {
        }

        #region Setup
        /// <summary>
        /// Reads the previewed car's model, its deck and the owned cards of that model, and builds
        /// the slots and the collection.
        /// </summary>
        void Setup()
        {
            // Setup runs on each show and after each server answer, so the old cards are destroyed
            // first, or every rebuild would add a second copy of each one.
            ClearCards();
            m_selectedCard = null;
            m_isChoosingSlot = false;
            m_view.ResetButtons();
            m_view.SetSkillCardInfoPanel(false);

            SingleCarDataRoot car = Services.Get<GarageService>().GetCarInfoById(Services.Get<GarageService>().CurrentPreviewCarId);
            // With no car found the model is NONE; ReadDeck then matches no model, so every slot
            // is empty.
            m_carModel = car != null ? car.GetCarModelType() : SkillCardService.CarModelType.NONE;

            ReadDeck();
            SetupSlots();
            SetupCollection();
        }

        void ReadDeck()
        {
            EquippedSkillCardDataRoot decks = Services.Get<PlayerManager>().GetLocalPlayer().GetCardDecks();
            // Without deck data the size is 0, so SetupSlots locks all four slots.
            m_deckSize = decks != null ? decks.size : 0;

            SingleCardDeckData deck = null;
            if (decks != null && decks.Models != null)
            {
                switch (m_carModel)
                {
                    case SkillCardService.CarModelType.truck_A:
                        deck = decks.Models.truck_A;
                        break;
                    case SkillCardService.CarModelType.muscle_A:
                        deck = decks.Models.muscle_A;
                        break;
                    case SkillCardService.CarModelType.sports_A:
                        deck = decks.Models.sports_A;
                        break;
                    case SkillCardService.CarModelType.sports_B:
                        deck = decks.Models.sports_B;
                        break;
                    case SkillCardService.CarModelType.van_A:
                        deck = decks.Models.van_A;
                        break;
                }
            }

            // A model with no deck of its own, NONE included, leaves all four entries null.
            m_deck[0] = deck != null ? deck.card_0 : null;
            m_deck[1] = deck != null ? deck.card_1 : null;
            m_deck[2] = deck != null ? deck.card_2 : null;
            m_deck[3] = deck != null ? deck.card_3 : null;
        }

        void SetupSlots()
        {
            for (int i = 0; i < SLOT_COUNT; ++i)
            {
                // A locked slot shows its lock and nothing else, even when m_deck holds a sku for
                // it.
                bool locked = i >= m_deckSize;
                bool equipped = !locked && !string.IsNullOrEmpty(m_deck[i]);

                m_view.SetSlotActionData(i);
                m_view.SetLockedSlotActive(i, locked);
                m_view.SetEmptyCardActive(i, !locked && !equipped);
                m_view.SetAddCardTextActive(i, !locked && !equipped);

                // A card is built only when the view has a transform for that slot index.
                if (equipped && i < m_view.SkillCardSlotTransforms.Length)
                {
                    SkillCard card = CreateCard(m_deck[i], m_view.SkillCardSlotTransforms[i]);
                    if (card != null)
                    {
                        m_slotCards.Add(card);
                    }
                }
            }
        }

        /// <summary>
        /// One card a skill: the player's cards of the previewed car's model.
        /// </summary>
        void SetupCollection()
        {
            GarageData skillCards = Services.Get<SkillCardService>().SkillCardData;
            for (int i = 0; skillCards != null && skillCards.items != null && i < skillCards.items.Length; ++i)
            {
                SingleCarDataRoot item = skillCards.items[i];
                // Items with no owner entry are not owned by the player and get no card.
                if (item == null || item.data == null || item.owner_data == null || item.owner_data.Length == 0)
                    continue;
                if (Services.Get<SkillCardService>().GetCarTypeLocal(item.data.target_model) != m_carModel)
                    continue;

                SkillCard card = CreateCard(item.sku, m_view.CollectionPanelTransform);
                // A card whose type is already keyed is left out of m_cards, so later clicks and
                // ClearCards never reach it.
                if (card != null && !m_cards.ContainsKey(card.SkillCardType))
                {
                    m_cards.Add(card.SkillCardType, card);
                }
            }
        }

        SkillCard CreateCard(string sku, Transform parent)
        {
            SkillCard card = MainUiManager.CreateUi<SkillCard>(SkillCard.UI_PREFAB_PATH, ELNONEX.RB.Consts.UIPrefabBundle.CAR_UPGRADE_UI);
            if (card == null)
            {
                return null;
            }

            // false keeps the prefab's local position, rotation and scale under the new parent
            // instead of keeping its world position.
            card.transform.SetParent(parent, false);
            card.gameObject.SetActive(true);
            // The card is built from an inventory record that holds only its type and sku.
            card.Initial(new GameInventoryServices.InventoryDataRoot { InventoryType = GameInventoryServices.InventoryTypeEnum.SKILL_CARD, Sku = sku });
            return card;
        }

        void ClearCards()
        {
            m_view.ResetButtons();
            foreach (SkillCard card in m_cards.Values)
            {
                Object.Destroy(card.gameObject);
            }
            m_cards.Clear();
            for (int i = 0; i < m_slotCards.Count; ++i)
            {
                Object.Destroy(m_slotCards[i].gameObject);
            }
            m_slotCards.Clear();
        }
        #endregion

        #region Cards
        /// <summary>
        /// Shows the clicked card's buttons: info always, upgrade when it can level up, and use or
        /// remove by whether it is in the deck.
        /// </summary>
        EventResult OnCardClicked(object eventData)
        {
            SkillCardService.SkillCardsType type = (SkillCardService.SkillCardsType)eventData;
            // TryGetValue sets m_selectedCard to null when the type is not found, so a click on an
            // unknown card also clears the selection.
            if (!m_cards.TryGetValue(type, out m_selectedCard))
            {
                return null;
            }

            m_isChoosingSlot = false;
            bool equipped = GetSlotOf(m_selectedCard.CardData.Sku) != -1;

            m_view.SetCardButtonsPanelParent(m_selectedCard.CardPanelTransform, Vector3.one);
            m_view.CardButtonsPanelTransform.gameObject.SetActive(true);
            m_view.SetInfoButtonEventData(m_selectedCard);
            m_view.SetRemoveButtonEventData(m_selectedCard);
            m_view.SetInfoButtonActive(true);
            m_view.SetUseButtonActive(!equipped);
            m_view.SetRemoveButtonActive(equipped);

            int level = GetLevel(m_selectedCard);
            SkillCardService service = Services.Get<SkillCardService>();
            // Upgrade needs a level under the maximum and enough owned copies; with level 2, max
            // 5, 10 needed and 12 owned, the button shows with the level 3 data.
            bool canUpgrade = level < service.GetCardMaxLevel(type) && GetAmount(m_selectedCard) >= service.GetCardMaxNumToNextLevel(type, level);
            m_view.SetUpgradeButtonActive(canUpgrade);
            if (canUpgrade)
            {
                m_view.SetUpgradeButtonInfo(service.GetSkillCardSingleLevelData(type, level + 1));
            }
            return null;
        }

        /// <summary>
        /// Use waits for a slot to be picked.
        /// </summary>
        EventResult OnUseCardClicked(object eventData)
        {
            if (m_selectedCard == null)
            {
                return null;
            }

            m_isChoosingSlot = true;
            // Hides the card buttons while the player picks a slot.
            m_view.ResetButtons();
            return null;
        }

        /// <summary>
        /// A slot click while choosing equips the selected card there; a locked slot asks to
        /// expand the deck instead.
        /// </summary>
        EventResult OnEquipCardClicked(object eventData)
        {
            int slot = (int)eventData;
            // This check comes before the choosing check, so a click on a locked slot asks to
            // expand the deck even when no card is selected.
            if (slot >= m_deckSize)
            {
                return OnUnlockSlotButtonClicked(null);
            }
            if (!m_isChoosingSlot || m_selectedCard == null)
            {
                return null;
            }

            m_isChoosingSlot = false;
            // Stored for OnUseSkillCardComplete, which puts the card into this slot when the
            // server succeeds.
            m_pendingSlot = slot;
            WaitServer();
            HTTPRequests.SendUseSkillCard.Send(m_selectedCard.CardData.Sku, slot, true);
            return null;
        }

        EventResult OnRemoveButtonClicked(object eventData)
        {
            SkillCard card = eventData as SkillCard;
            if (card == null)
            {
                return null;
            }

            m_selectedCard = card;
            // A card that sits in no slot has nothing to remove, so no request is sent.
            m_pendingSlot = GetSlotOf(card.CardData.Sku);
            if (m_pendingSlot == -1)
            {
                return null;
            }

            m_view.ResetButtons();
            WaitServer();
            // Removing uses the same request as equipping, with false as its last argument.
            HTTPRequests.SendUseSkillCard.Send(card.CardData.Sku, m_pendingSlot, false);
            return null;
        }

        EventResult OnUpgradeButtonClicked(object eventData)
        {
            SkillCard card = eventData as SkillCard;
            if (card == null)
            {
                return null;
            }

            // At the top level there is no next level data, so the currency check is skipped and
            // the request is still sent.
            SkillCardSingleData next = Services.Get<SkillCardService>().GetSkillCardSingleLevelData(card.SkillCardType, GetLevel(card) + 1);
            // When this reports true, no request is sent and the screen is left as it was.
            if (next != null && PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(next.upgrade_cost, next.upgrade_cost_type))
            {
                return null;
            }

            m_selectedCard = card;
            m_view.ResetButtons();
            WaitServer();
            HTTPRequests.SendUpgradeCard.Send(card.CardData.Sku);
            return null;
        }

        EventResult OnUnlockSlotButtonClicked(object eventData)
        {
            // With all four slots unlocked there is nothing left to expand.
            if (m_deckSize >= SLOT_COUNT)
            {
                return null;
            }

            WaitServer();
            HTTPRequests.SendExpandCardDecks.Send();
            return null;
        }
        #endregion

        #region Server results
        /// <summary>
        /// The local deck copy takes the card into the slot, then the screen is rebuilt.
        /// </summary>
        EventResult OnUseSkillCardComplete(object eventData)
        {
            // Answers to requests this screen did not send change nothing here.
            if (!ServerAnswered())
            {
                return null;
            }
            if ((bool)eventData && m_pendingSlot != -1 && m_selectedCard != null)
            {
                // Clears the card from any slot it was already in, so it sits in one slot only; a
                // card in slot 0 equipped to slot 2 leaves slot 0 empty.
                for (int i = 0; i < SLOT_COUNT; ++i)
                {
                    if (m_deck[i] == m_selectedCard.CardData.Sku)
                    {
                        m_deck[i] = null;
                    }
                }
                m_deck[m_pendingSlot] = m_selectedCard.CardData.Sku;
                SaveDeck();
            }
            m_pendingSlot = -1;
            // A hidden screen is not rebuilt; the next Show runs Setup anyway.
            if (Visible)
            {
                Setup();
            }
            return null;
        }

        EventResult OnUnequipSkillCardComplete(object eventData)
        {
            if (!ServerAnswered())
            {
                return null;
            }
            if ((bool)eventData && m_pendingSlot != -1)
            {
                m_deck[m_pendingSlot] = null;
                SaveDeck();
            }
            m_pendingSlot = -1;
            if (Visible)
            {
                Setup();
            }
            return null;
        }

        /// <summary>
        /// An upgraded card is read again from the inventory, and the profile for the new balance.
        /// </summary>
        EventResult OnUpgradeSkillCardComplete(object eventData)
        {
            if (!ServerAnswered())
            {
                return null;
            }
            if (!(bool)eventData || m_selectedCard == null)
            {
                return null;
            }

            HTTPRequests.GetProfile.Send();
            // The rebuild waits for this callback so the upgraded card shows its new level and
            // amount.
            HTTPRequests.UpdateInventoryItem.Send(m_selectedCard.CardData.Sku, (int)GarageService.GarageDataType.SkillCard, (type, data) =>
            {
                if (data != null && data.items != null)
                {
                    Services.Get<SkillCardService>().SkillCardData.UpdateInventoryItems(data.items);
                }
                if (Visible)
                {
                    Setup();
                }
            });
            return null;
        }

        EventResult OnExpandCardDeckStatus(object eventData)
        {
            if (!ServerAnswered())
            {
                return null;
            }
            if ((bool)eventData)
            {
                // Writes the new size into the local player's deck data, which ReadDeck reads
                // during the Setup below; a failed expansion leaves the screen unchanged.
                Services.Get<PlayerManager>().GetLocalPlayer().GetCardDecks().size = m_deckSize + 1;
                HTTPRequests.GetProfile.Send();
                if (Visible)
                {
                    Setup();
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// The lobby's back press asks whether this screen was opened from a dedicated car or the
        /// tournament platform; it is opened only from the garage's upgrade button, so back returns
        /// to the garage.
        /// </summary>
        EventResult OnBackToPlatform(object eventData)
        {
            // This handler answers both back events the same way.
            return new EventResult(true, false);
        }

        #region Tutorial
        /// <summary>
        /// The tutorial points at the selected car's first owned card.
        /// </summary>
        EventResult OnGetCardButtonMaskData(object eventData)
        {
            // Returns null when no collection card has that sku, and the tutorial then gets no
            // mask data from this screen.
            SingleCarDataRoot first = Services.Get<SkillCardService>().GetFirstOwnedCard(Services.Get<GarageService>().CurrentPreviewCarId);
            foreach (SkillCard card in m_cards.Values)
            {
                if (first != null && card.CardData.Sku == first.sku)
                {
                    FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
                    maskData.position = card.GetPosition();
                    maskData.sizeDelta = card.GetSizeDelta();
                    maskData.bias = card.GetBias();
                    return new EventResult(true, maskData);
                }
            }
            return null;
        }

        EventResult OnGetUseButtonMaskData(object eventData)
        {
            FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
            maskData.position = m_view.GetUseButtonPosition();
            maskData.sizeDelta = m_view.GetUseButtonSizeDelta();
            maskData.bias = m_view.GetUseButtonBias();
            return new EventResult(true, maskData);
        }

        EventResult OnGetStatsMaskData(object eventData)
        {
            FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
            maskData.position = m_view.GetStatsPosition();
            maskData.sizeDelta = m_view.GetStatsSizeDelta();
            maskData.bias = m_view.GetStatsBias();
            return new EventResult(true, maskData);
        }
        #endregion

        #region Panels
        EventResult OnInfoButtonClicked(object eventData)
        {
            SkillCard card = eventData as SkillCard;
            if (card == null || card.InventoryData == null)
            {
                return null;
            }

            // The second argument is true when the card sits in no slot.
            m_view.SetCardInInfo(card.InventoryData, GetSlotOf(card.CardData.Sku) == -1);
            m_view.SetSkillCardInfoPanel(true);
            return null;
        }

        EventResult OnInfoCloseButtonClicked(object eventData)
        {
            m_view.SetSkillCardInfoPanel(false);
            return null;
        }

        EventResult OnGotSkillCardDetailPanelActive(object eventData)
        {
            return new EventResult(true, m_view.GetSkillCardDetailPanelActive());
        }

        EventResult OnSetSkillCardDetailPanelActive(object eventData)
        {
            m_view.SetSkillCardInfoPanel((bool)eventData);
            return null;
        }

        EventResult OnOpenPhysicStatsPopup(object eventData)
        {
            m_view.ShowStatsPopup(true);
            return null;
        }

        EventResult OnClosePhysicStatsPopup(object eventData)
        {
            m_view.ShowStatsPopup(false);
            return null;
        }

        EventResult OnGotPhysicInfoPanelActive(object eventData)
        {
            return new EventResult(true, m_view.GetPhysicInfoPanelActive());
        }
        #endregion

        #region Deck
        /// <summary>
        /// Shows the loading screen until the request this screen sent is answered; answers to
        /// requests sent elsewhere are left to their senders.
        /// </summary>
        void WaitServer()
        {
            m_isWaitingServer = true;
            // The loading screen shown here stays up until ServerAnswered hides it.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, true);
        }

        bool ServerAnswered()
        {
            if (!m_isWaitingServer)
            {
                // Returns false without touching the loading screen, which the request's sender
                // handles.
                return false;
            }

            m_isWaitingServer = false;
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, false);
            return true;
        }

        int GetSlotOf(string sku)
        {
            for (int i = 0; i < SLOT_COUNT; ++i)
            {
                // Empty slots are skipped, so a null or empty sku never matches an empty slot; the
                // first matching slot is returned.
                if (!string.IsNullOrEmpty(m_deck[i]) && m_deck[i] == sku)
                {
                    return i;
                }
            }
            return -1;
        }

        void SaveDeck()
        {
            // Passes a copy, so later changes to m_deck do not change the player's stored deck
            // until SaveDeck runs again.
            Services.Get<PlayerManager>().GetLocalPlayer().SetCardDecks(m_carModel, (string[])m_deck.Clone());
        }

        /// <summary>
        /// The card's level as its first owner entry holds it; 0 counts as level 1.
        /// </summary>
        int GetLevel(SkillCard card)
        {
            SingleCarDataRoot data = card.InventoryData;
            if (data == null || data.owner_data == null || data.owner_data.Length == 0)
            {
                return 1;
            }
            int level = data.owner_data[0].data.level;
            return level == 0 ? 1 : level;
        }

        int GetAmount(SkillCard card)
        {
            SingleCarDataRoot data = card.InventoryData;
            // The owned copy count; a card with no inventory record counts as 0, so it can never
            // be upgraded.
            return data == null ? 0 : data.ownedAmount;
        }
        #endregion
    }
}
