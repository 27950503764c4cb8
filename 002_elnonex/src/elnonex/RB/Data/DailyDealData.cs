using System;
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Chest;

namespace ELNONEX.RB.Data
{
	public class DailyDealSettingData
	{
	}

	[Serializable]
	public class DailyDealPromoItemsRoot
	{
		public DailyDealPromoItemData[] data;
	}

	[Serializable]
	public class DailyDealPromoItemData
	{
		public int id;
		public string type;
		public string productId;
		public string androidProductId;
		public string iosProductId;
		public string amount;
		public string info;
		public string imageBackground;
		public string imageAtlas;
		public string sku;
		public string hard_currency;
		public string soft_currency;
		public string priority;
		public string start_date;
		public string end_date;
	}

	[Serializable]
	public class DailyDealOfferItemsRoot
	{
		public DailyDealOfferItemData[] data;
	}

	[Serializable]
	public class DailyDealOfferItemData
	{
		public int slot;
		public DailyDealOfferSlotData[] data;
	}

	[Serializable]
	public class DailyDealOfferSlotData
	{
		public string sku;
		public int weight;
	}

	public class DailyDealSlot
	{
		public GarageService.GarageDataType cardType;
		public SingleCarDataRoot cardData;
	}

	[Serializable]
	public class DailyDealRefreshSettingData
	{
		public int cost;
		public int time;
	}
}
