/*
 * Defines the inventory categories and a plain data record for one inventory entry: its category,
 * a SKU string, and a currency type with an amount.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using static GameEventTypes;
using ELNONEX;
using ELNONEX.HTTPRequests;
using UnityEngine;

    public class GameInventoryServices
    {
        public enum InventoryTypeEnum
        {
            CURRENCY,
            SKIN,
            WHEEL,
            TRAIL,
            TOPPER,
			SKILL_CARD,
			GACHA
        }
        
        public class InventoryDataRoot
        {
            public InventoryTypeEnum InventoryType;

            public CurrencyData CurrencyData;

            public string Sku;
        }

        public class CurrencyData
        {
            public string CurrencyType;

            public int Amount;
        }
    }
