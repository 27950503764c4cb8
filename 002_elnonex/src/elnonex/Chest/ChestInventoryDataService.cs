using System;
using UnityEngine;
using ELNONEX.RB.Data;

namespace ELNONEX.Chest
{
    [Serializable]
    public class ChestInventoryDataRoot
    {
        public ChestInventoryData[] items;
    }

    [Serializable]
    public class ChestInventoryData
    {
        public string sku;
        public ChestContentData data;
    }

    [Serializable]
    public class ChestContentData
    {
        public int[] card_amounts;
        public int[] content_cards;
        public int item_quality; //card quality
        public int content_soft_currency;
        public int time_to_unlock_sec;
        public int hard_currency;//Chest price by hard currency
        public int soft_currency;//Chest price by  soft currency
        public string start_date;
        public string end_date;
        public int shop_display;
        public ChestContentItemData[] content_item;
    }

    [Serializable]
    public class ChestContentItemData
    {
        public string sku;
        public int weight;
    }
}
