/*
 * Keeps the client-side state of the player's chest slots and the chest shop catalogue, and turns
 * chest SKUs into names, colours, images, costs and countdown labels for the UI. The slot state
 * comes from profile responses and the catalogue comes from chest-inventory responses, both
 * received through a game event listener. Every slot update is padded to its declared size and
 * then rebroadcast as an UpdateChestState event. Open, unlock and instant-unlock calls show the
 * loading indicator, remember the action and send a chest request. The current action decides
 * whether the next slot update hides that indicator. Most catalogue lookups scan the inventory
 * array, so they need an inventory response to have arrived first.
 */
using System;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.HTTPRequests;
using System.Collections.Generic;
using UnityEngine;
using ELNONEX.RB.Data;

namespace ELNONEX.Chest
{
    public class ChestService
    {
        /// <summary>
        /// Slot picked by OpenChest just before its request goes out, so it stays readable through
        /// OpeningChestData after the slot array is replaced.
        /// </summary>
        private CountdownChestData m_openingChestData;
        /// <summary>
        /// Catalogue from the last chest-inventory response. It is null until one arrives, and any
        /// null or wrongly typed payload resets it to null.
        /// </summary>
        private ChestInventoryData[] m_chestInventoryDatas;
        /// <summary>
        /// Instant-unlock pricing settings. They are set only through SetLockedChestsSettingsData
        /// and must be set before the instant-open getters are called.
        /// </summary>
        LockedChestsSettingsData m_lockedChestsSettingsData;

        /// <summary>
        /// Slot array that the UI reads, kept padded so each index below size holds an entry.
        /// </summary>
        private CountdownChestDataRoot m_countdownChestDataRoot;

        private ELNONEX.Event.GameEventListener m_eventListener;

        /// <summary>
        /// Action string of the last chest request ("open", "unlock" or "instant"). It is null
        /// until the first request and is not cleared afterwards.
        /// </summary>
        private string m_currentAction = null;

        /// <summary>
        /// Sets up the default empty slot state before subscribing, and this already sends events,
        /// so an EventManager must be registered through Services before this service is built.
        /// </summary>
        public ChestService()
        {
            SetCountdownChestDataRoot(null);

            m_eventListener = new GameEventListener();

            m_eventListener.ListenForEvent((int)EGameEvents.GetChestInventory_Response,
                new EventListener.EventCallback(OnGetChestInventory), (int)EEventListenerPriority.Normal);
            m_eventListener.ListenForEvent((int)EGameEvents.GetProfile_Response,
                new EventListener.EventCallback(OnGetProfileData), (int)EEventListenerPriority.Normal);
        }

        public CountdownChestData OpeningChestData { set { m_openingChestData = value; } get { return m_openingChestData; } }

        /// <summary>
        /// Adopts a slot array (or builds a default one), pads it to its size and broadcasts it.
        /// The loading indicator is hidden unless the last request action was "open", in which case
        /// it stays as it is.
        /// </summary>
        private void SetCountdownChestDataRoot(CountdownChestDataRoot lockChestsData)
        {
            if (m_currentAction != "open")
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.Loading, false);
            }

            // A null input yields EChestSlotPosition.Size slots, each marked "empty" with its
            // other fields left at their defaults.
            if (lockChestsData == null)
            {
                m_countdownChestDataRoot = new CountdownChestDataRoot();
                m_countdownChestDataRoot.size = (int)ELNONEX.RB.Data.Chest.EChestSlotPosition.Size;
                m_countdownChestDataRoot.Chests = new CountdownChestData[(int)ELNONEX.RB.Data.Chest.EChestSlotPosition.Size];
                for (int i = 0; i < (int)ELNONEX.RB.Data.Chest.EChestSlotPosition.Size; ++i)
                {
                    m_countdownChestDataRoot.Chests[i] = new CountdownChestData();
                    m_countdownChestDataRoot.Chests[i].state = "empty";
                }
            }
            else
            {
                m_countdownChestDataRoot = lockChestsData;

                // A server root that has a size but no chests becomes size empty slots. With size
                // 0 this gives an empty array.
                if (m_countdownChestDataRoot.Chests == null || m_countdownChestDataRoot.Chests.Length == 0)
                {
                    m_countdownChestDataRoot.Chests = new CountdownChestData[m_countdownChestDataRoot.size];
                    for (int i = 0; i < m_countdownChestDataRoot.size; ++i)
                    {
                        m_countdownChestDataRoot.Chests[i] = new CountdownChestData();
                        m_countdownChestDataRoot.Chests[i].state = "empty";
                    }
                }
                else
                {
                    // Padding example: size 4 and two received chests give a four-slot array, with
                    // the two received chests at 0 and 1 and "empty" slots at 2 and 3. An array
                    // already at or above size is kept unchanged.
                    if (m_countdownChestDataRoot.Chests.Length < m_countdownChestDataRoot.size)
                    {
                        CountdownChestData[] newChests = new CountdownChestData[m_countdownChestDataRoot.size];
                        for (int i = 0; i < m_countdownChestDataRoot.Chests.Length; ++i)
                        {
                            newChests[i] = m_countdownChestDataRoot.Chests[i];
                        }

                        for (int i = m_countdownChestDataRoot.Chests.Length; i < m_countdownChestDataRoot.size; ++i)
                        {
                            newChests[i] = new CountdownChestData();
                            newChests[i].state = "empty";
                        }

                        m_countdownChestDataRoot.Chests = new CountdownChestData[newChests.Length];
                        newChests.CopyTo(m_countdownChestDataRoot.Chests, 0);
                    }
                }
            }

            // Broadcast follows every path, including the null and padded ones, so listeners
            // always receive a root with a non-null chest array.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.UpdateChestState, m_countdownChestDataRoot);
        }

        /// <summary>
        /// Stores the catalogue array. Returning null leaves no result for the event system.
        /// </summary>
        private EventResult OnGetChestInventory(object eventData)
        {
            if (eventData == null)
            {
                m_chestInventoryDatas = null;
                return null;
            }

            ChestInventoryData[] inventoryDatas = eventData as ChestInventoryData[];
            if (inventoryDatas == null)
            {
                m_chestInventoryDatas = null;
                return null;
            }

            m_chestInventoryDatas = inventoryDatas;

            return null;
        }

        /// <summary>
        /// Takes lock_chests from a profile response. A missing payload, data block or lock_chests
        /// resets the slots to the empty default rather than keeping the previous state.
        /// </summary>
        private EventResult OnGetProfileData(object eventData)
        {
            if (eventData == null)
            {
                SetCountdownChestDataRoot(null);
                return null;
            }

            GetProfile.ProfileDataRoot profileData = eventData as GetProfile.ProfileDataRoot;

            if (profileData == null || profileData.data == null || profileData.data.lock_chests == null)
            {
                SetCountdownChestDataRoot(null);
                return null;
            }

            SetCountdownChestDataRoot(profileData.data.lock_chests);

            return null;
        }

        #region Chest Data
        /// <summary>
        /// Localizes the display name for the rarity part of the SKU. A rarity not listed uses id
        /// 0.
        /// </summary>
        public string GetChestName(string sku)
        {
            string rarity = GetChestRarity(sku);

            int localId = 0;
            switch (rarity)
            {
                case "ftue":
                    localId = 1459;
                    break;
                case "silver":
                    localId = 1459;
                    break;
                case "gold":
                    localId = 1460;
                    break;
                case "platinum":
                    localId = 1461;
                    break;
                case "diamond":
                    localId = 1462;
                    break;
                case "win":
                    localId = 1426;
                    break;
                default:
                    break;
            }

            return LocalizationManager.Localize(localId);
        }

        /// <summary>
        /// Maps rarity to a text colour. Silver and win map to white, and any unlisted rarity gives
        /// RiTextColor.None.
        /// </summary>
        public RiTextColor GetChestRarityColor(string sku)
        {
            string rarity = GetChestRarity(sku);

            RiTextColor color = RiTextColor.None;
            switch (rarity)
            {
                case "ftue":
                    color = RiTextColor.White;
                    break;
                case "silver":
                    color = RiTextColor.White;
                    break;
                case "gold":
                    color = RiTextColor.Chest_Gold;
                    break;
                case "platinum":
                    color = RiTextColor.Chest_Platium;
                    break;
                case "diamond":
                    color = RiTextColor.Chest_Diamond;
                    break;
                case "win":
                    color = RiTextColor.White;
                    break;
                default:
                    break;
            }

            return color;
        }

        /// <summary>
        /// Builds the image name from the rarity, for example "chest_gold_1" gives "chest_gold".
        /// </summary>
        public string GetChestImageName(string sku)
        {
            return string.Format("chest_{0}", ELNONEX.Utils.Services.Get<ChestService>().GetChestRarity(sku));
        }

        /// <summary>
        /// Takes the second underscore-separated part of the SKU, so the SKU needs at least two
        /// non-empty parts. For example, "chest_gold_1" gives "gold", "chest__gold" also gives
        /// "gold" because empty parts are dropped, and "chest_ftue" gives "silver".
        /// </summary>
        public string GetChestRarity(string sku)
        {
            string[] s = { "_" };
            string[] results = sku.Split(s, StringSplitOptions.RemoveEmptyEntries);

            if (results[1] == "ftue")
            {
                return "silver";
            }

            return results[1];
        }

        /// <summary>
        /// Rarity rank used to sort the shop: silver 0, gold 1, platinum 2, diamond 3. Any other
        /// rarity, including "win", also ranks 0.
        /// </summary>
        public int GetChestRarityToInt(string sku)
        {
            string rarity = GetChestRarity(sku);

            switch (rarity)
            {
                case "silver":
                    return 0;
                case "gold":
                    return 1;
                case "platinum":
                    return 2;
                case "diamond":
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Soft-currency content of the first catalogue entry whose SKU matches. It is 0 when none
        /// matches.
        /// </summary>
        public int GetChestSoftCurrencyAmount(string sku)
        {
            int amount = 0;
            for (int i = 0; i < m_chestInventoryDatas.Length; ++i)
            {
                if (m_chestInventoryDatas[i].sku == sku)
                {
                    amount = m_chestInventoryDatas[i].data.content_soft_currency;
                    break;
                }
            }

            return amount;
        }

        /// <summary>
        /// Sums all card_amounts of the first matching entry. For example, amounts {2, 3, 5} give
        /// 10, and an unknown SKU gives 0.
        /// </summary>
        public int GetChestCardAmount(string sku)
        {
            int amount = 0;
            for (int i = 0; i < m_chestInventoryDatas.Length; ++i)
            {
                if (m_chestInventoryDatas[i].sku == sku)
                {
                    for (int j = 0; j < m_chestInventoryDatas[i].data.card_amounts.Length; ++j)
                    {
                        amount += m_chestInventoryDatas[i].data.card_amounts[j];
                    }

                    break;
                }
            }

            return amount;
        }

        /// <summary>
        /// Quality of the first matching entry. When no entry matches it falls back to 1.
        /// </summary>
        private int GetChestCardQuality(string sku)
        {
            int card_quality = 1; // Common card
            for (int i = 0; i < m_chestInventoryDatas.Length; ++i)
            {
                if (m_chestInventoryDatas[i].sku == sku)
                {
                    card_quality = m_chestInventoryDatas[i].data.item_quality;
                    break;
                }
            }

            return card_quality;
        }

        /// <summary>
        /// Localizes the quality name for quality 1 to 4. Other values use id 0.
        /// </summary>
        private string GetChestCardQualityName(string sku)
        {
            int card_quality = GetChestCardQuality(sku);

            int localId = 0;
            switch (card_quality)
            {
                case 1: // common 
                    localId = 1466;
                    break;
                case 2: // rare
                    localId = 1467;
                    break;
                case 3: // epic
                    localId = 1468;
                    break;
                case 4: // legendary
                    localId = 1469;
                    break;
                default:
                    break;
            }

            return LocalizationManager.Localize(localId);
        }

        /// <summary>
        /// Text of the form "&lt;quality name&gt; X 1", built from the chest's item quality.
        /// </summary>
        public string GetContainAtLeastString(string sku)
        {
            return string.Format("{0} X 1", GetChestCardQualityName(sku));
        }

        /// <summary>
        /// Icon sprite name for quality 1 to 4. Any other quality returns an empty string.
        /// </summary>
        public string GetChestCardQualityImageName(string sku)
        {
            int card_quality = GetChestCardQuality(sku);

            string imageName = string.Empty;
            switch (card_quality)
            {
                case 1: // common 
                    imageName = "UI_ChestUnlock_Icon_Card_Common";
                    break;
                case 2: // rare
                    imageName = "UI_ChestUnlock_Icon_Card_Rare";
                    break;
                case 3: // epic
                    imageName = "UI_ChestUnlock_Icon_Card_Epic";
                    break;
                case 4: // legendary
                    imageName = "UI_ChestUnlock_Icon_Card_Legendary";
                    break;
                default:
                    break;
            }

            return imageName;
        }

        /// <summary>
        /// Rarity colour for quality 1 to 4. Any other quality gives white.
        /// </summary>
        public Color GetChestCardQualityColor(string sku)
        {
            int card_quality = GetChestCardQuality(sku);

            Color color = Color.white;
            switch (card_quality)
            {
                case 1: // common 
                    color = ELNONEX.RB.Consts.TextColor.RARITY_COMMON_COLOR;
                    break;
                case 2: // rare
                    color = ELNONEX.RB.Consts.TextColor.RARITY_RARE_COLOR;
                    break;
                case 3: // epic
                    color = ELNONEX.RB.Consts.TextColor.RARITY_EPIC_COLOR;
                    break;
                case 4: // legendary
                    color = ELNONEX.RB.Consts.TextColor.RARITY_LEGENDARY_COLOR;
                    break;
                default:
                    break;
            }

            return color;
        }

        /// <summary>
        /// Unlock-time label of the first matching entry. An unknown SKU gives an empty string.
        /// </summary>
        public string GetChestCountdownText(string sku)
        {
            string text = string.Empty;
            for (int i = 0; i < m_chestInventoryDatas.Length; ++i)
            {
                if (m_chestInventoryDatas[i].sku == sku)
                {
                    text = GetTimeToUnlockText(m_chestInventoryDatas[i].data.time_to_unlock_sec);
                    break;
                }
            }

            return text;
        }

        /// <summary>
        /// Shows only the largest non-zero unit. For example, 3725 s is 1 h 2 min 5 s and shows
        /// "1H", 125 s shows "2M", and 45 s shows "45S".
        /// </summary>
        private string GetTimeToUnlockText(int unlockTime)
        {
            int hours = unlockTime / 3600;
            int mins = (unlockTime - hours * 3600) / 60;
            int secs = unlockTime - hours * 3600 - mins * 60;

            string text = string.Empty;
            if (hours > 0)
            {
                text = string.Format("{0}H", hours);
            }
            else if (mins > 0)
            {
                text = string.Format("{0}M", mins);
            }
            else
            {
                text = string.Format("{0}S", secs);
            }

            return text;
        }

        #endregion

        #region Instant Unlock Cost
        public void SetLockedChestsSettingsData(LockedChestsSettingsData data)
        {
            m_lockedChestsSettingsData = data;
        }

        /// <summary>
        /// Maps expand_cost_currency to an item type: "soft_currency" gives Coins, and
        /// "hard_currency" or any other value gives Bills.
        /// </summary>
        public ELNONEX.RB.Data.IAPSettings.EItemType GetInstantOpenCurrencyType()
        {
            ELNONEX.RB.Data.IAPSettings.EItemType type = ELNONEX.RB.Data.IAPSettings.EItemType.Bills;
            switch (m_lockedChestsSettingsData.expand_cost_currency)
            {
                case "hard_currency":
                    type = ELNONEX.RB.Data.IAPSettings.EItemType.Bills;
                    break;
                case "soft_currency":
                    type = ELNONEX.RB.Data.IAPSettings.EItemType.Coins;
                    break;
                default:
                    break;
            }

            return type;
        }

        public string GetInstantOpenCurrencyString()
        {
            return m_lockedChestsSettingsData.expand_cost_currency;
        }

        /// <summary>
        /// Charges per whole elapsed minute, because integer division drops seconds first. For
        /// example, 150 s is 2 minutes, and at a rate of 1.5 the cost is 3. Anything under 60 s
        /// costs 0.
        /// </summary>
        public int GetInstantOpenCost(long remainingTime)
        {
            long unlockMinute = remainingTime / 60;
            int cost = Mathf.FloorToInt(unlockMinute * m_lockedChestsSettingsData.instant_unlock_cost_per_minute);
            return cost;
        }
        #endregion

        #region Purchase Chest
        /// <summary>
        /// Price of the first matching entry in the requested currency. An unknown SKU or a
        /// currency other than "hard_currency" or "soft_currency" gives 0.
        /// </summary>
        public int GetPuchaseChestCost(string sku, string currency_type)
        {
            int cost = 0;
            for (int i = 0; i < m_chestInventoryDatas.Length; ++i)
            {
                if (m_chestInventoryDatas[i].sku == sku)
                {
                    if (currency_type == "hard_currency")
                    {
                        cost = m_chestInventoryDatas[i].data.hard_currency;
                    }
                    else if (currency_type == "soft_currency")
                    {
                        cost = m_chestInventoryDatas[i].data.soft_currency;
                    }

                    break;
                }
            }

            return cost;
        }
        #endregion

        /// <summary>
        /// Asks for a fresh profile, whose response reaches OnGetProfileData and refreshes the
        /// slots. It then sends a fixed win-chest state.
        /// </summary>
        public void UpdateChestState()
        {
            GetProfile.Send();

            #region FAKE_DATA_TESTING
            SetFakeWinChest();

            #endregion
        }

        /// <summary>
        /// Builds one "locked" chest per slot, with SKUs "chest_sku_0", "chest_sku_1" and so on,
        /// and passes them through the normal slot path.
        /// </summary>
        private void SetFakeCountdownChest()
        {
            CountdownChestDataRoot fakeData = new CountdownChestDataRoot();
            fakeData.size = (int)ELNONEX.RB.Data.Chest.EChestSlotPosition.Size;

            fakeData.Chests = new CountdownChestData[(int)ELNONEX.RB.Data.Chest.EChestSlotPosition.Size];

            CountdownChestData data = null;
            for (int i = 0; i < (int)ELNONEX.RB.Data.Chest.EChestSlotPosition.Size; ++i)
            {
                data = new CountdownChestData();
                data.sku = string.Format("chest_sku_{0}", i);
                data.state = "locked";

                fakeData.Chests[i] = data;
            }

            SetCountdownChestDataRoot(fakeData);
        }

        /// <summary>
        /// Sends a win chest in state "unlocking" with 0 of 10 wins directly to
        /// UpdateWinningChestState listeners.
        /// </summary>
        private void SetFakeWinChest()
        {
            WinChestData data = new WinChestData();
            data.sku = "chest_sku_win";
            data.state = "unlocking";
            data.curWin = 0;
            data.maxWin = 10;

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.UpdateWinningChestState, data);
        }

        /// <summary>
        /// The loading indicator goes on before the request. The slot is captured before the action
        /// is set and the request is sent. Position must be a valid index into the current slot
        /// array.
        /// </summary>
        public void OpenChest(int position)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.Loading, true);

            m_openingChestData = m_countdownChestDataRoot.Chests[position];

            m_currentAction = "open";
            ChestRequest.Send(position, m_currentAction);
        }

        /// <summary>
        /// Same request flow as OpenChest with action "unlock". It does not capture an opening
        /// slot.
        /// </summary>
        public void UnlockChest(int position)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.Loading, true);

            m_currentAction = "unlock";
            ChestRequest.Send(position, m_currentAction);
        }

        /// <summary>
        /// Same request flow with action "instant".
        /// </summary>
        public void InstantUnlockChest(int position)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.Loading, true);

            m_currentAction = "instant";
            ChestRequest.Send(position, m_currentAction);
        }

        public void BuyChest()
        {

        }
        /// <summary>
        /// Builds the label from the hour, minute and second components of the span. For example,
        /// 3725 s gives "1H 2M", 3600 s gives "1H", and 45 s gives "45S". Seconds appear only when
        /// both hours and minutes are zero.
        /// </summary>
        public string GetCountdownText(long remainingTime)
        {
            TimeSpan t = TimeSpan.FromSeconds(remainingTime);

            string s = string.Empty;
            if (t.Hours > 0)
            {
                s = string.Format("{0}H", t.Hours);
            }

            if (t.Minutes > 0)
            {
                s += string.Format(" {0}M", t.Minutes);
            }

            if (t.Hours == 0 && t.Minutes == 0)
            {
                s = string.Format("{0}S", t.Seconds);
            }

            return s;
        }

        #region API
        /// <summary>
        /// Returns the current slot root. After construction it is always set, because the
        /// constructor builds a default.
        /// </summary>
        public CountdownChestDataRoot GetCountdownChestDataRoot()
        {
            if (m_countdownChestDataRoot != null)
            {
                return m_countdownChestDataRoot;
            }

            return null;
        }

        /// <summary>
        /// Filters the catalogue to entries that are shop-visible (shop_display == 1) and whose
        /// start and end dates enclose the current time, then orders them by rarity rank. Entries
        /// missing either date are skipped.
        /// </summary>
        public ChestInventoryData[] GetAvailableToBuyChests()
        {
            List<ChestInventoryData> availableChest = new List<ChestInventoryData>();
            for (int i = 0; i < m_chestInventoryDatas.Length; ++i)
            {
                if (m_chestInventoryDatas[i].data.start_date == null || m_chestInventoryDatas[i].data.end_date == null)
                    continue;

                string[] start_data = m_chestInventoryDatas[i].data.start_date.Split('-');
                // Dates are expected as "year-month-day". They are built at midnight in local time
                // and then converted to UTC, so a chest stays listed only until the start of its
                // end date.
                DateTime startDateTime = new DateTime(int.Parse(start_data[0]), int.Parse(start_data[1]), int.Parse(start_data[2])).ToUniversalTime();

                string[] end_data = m_chestInventoryDatas[i].data.end_date.Split('-');
                DateTime endDateTime = new DateTime(int.Parse(end_data[0]), int.Parse(end_data[1]), int.Parse(end_data[2])).ToUniversalTime();

                if (DateTime.Now.ToUniversalTime() >= startDateTime)
                {
                    if (DateTime.Now.ToUniversalTime() <= endDateTime
                        && m_chestInventoryDatas[i].data.shop_display == 1)
                    {
                        availableChest.Add(m_chestInventoryDatas[i]);
                    }
                }
            }

            // Ascending rank puts silver first and diamond last. List.Sort is not stable, so
            // chests of equal rank may come back in any order.
            availableChest.Sort((x, y) =>
            {
                int xSortVal = GetChestRarityToInt(x.sku);
                int ySortVal = GetChestRarityToInt(y.sku);

                return xSortVal.CompareTo(ySortVal);
            });

            return availableChest.ToArray();
        }

        /// <summary>
        /// End date of the first matching entry, parsed like the shop dates. An unknown SKU returns
        /// the current UTC time.
        /// </summary>
        public DateTime GetEndDate(string sku)
        {
            DateTime endDateTime = DateTime.Now.ToUniversalTime();
            for (int i = 0; i < m_chestInventoryDatas.Length; ++i)
            {
                if (m_chestInventoryDatas[i].sku == sku)
                {
                    string[] end_date = m_chestInventoryDatas[i].data.end_date.Split('-');
                    endDateTime = new DateTime(int.Parse(end_date[0]), int.Parse(end_date[1]), int.Parse(end_date[2])).ToUniversalTime();
                    break;
                }
            }

            return endDateTime;
        }

        /// <summary>
        /// First catalogue entry with this SKU, or null when none matches.
        /// </summary>
        public ChestInventoryData GetChestData(string sku)
        {
            for (int i = 0; i < m_chestInventoryDatas.Length; ++i)
            {
                if (m_chestInventoryDatas[i].sku == sku)
                {
                    return m_chestInventoryDatas[i];
                }
            }

            return null;
        }
        #endregion
    }
}
