using System.Collections.Generic;
using ELNONEX.RB.Data;
using ELNONEX.Utils;

namespace ELNONEX
{
	/// <summary>
	/// The shop's daily deals: for each offer slot a weighted list of skus (shop_item_offer), the
	/// promotion items (shop_item_promotion) and the price and period of a refresh
	/// (shop_refresh_setting), all from app data.
	/// </summary>
	public class DailyDealService
	{
		private DailyDealOfferItemsRoot m_offerData;
		private DailyDealPromoItemsRoot m_promoData;
		private DailyDealRefreshSettingData m_refreshSettingData;

		public void SetDailyDealOfferData(DailyDealOfferItemsRoot data)
		{
			m_offerData = data;
		}

		public void SetDailyDealPromoItemsData(DailyDealPromoItemsRoot data)
		{
			m_promoData = data;
		}

		public void SetDailyDealRefreshSettingData(DailyDealRefreshSettingData data)
		{
			m_refreshSettingData = data;
		}

		/// <summary>
		/// Price of refreshing the offers by hand.
		/// </summary>
		public int DailyDealRefreshCost
		{
			get { return m_refreshSettingData != null ? m_refreshSettingData.cost : 0; }
		}

		/// <summary>
		/// Seconds until the offers refresh by themselves.
		/// </summary>
		public int DailyDealRefreshTime
		{
			get { return m_refreshSettingData != null ? m_refreshSettingData.time : 0; }
		}

		/// <summary>
		/// Draws the sku shown in an offer slot, each sku of the slot weighted by its weight;
		/// empty when the slot has no skus.
		/// </summary>
		public string GetSlotShowItemSkuByIndex(int slotIndex)
		{
			if (m_offerData == null || m_offerData.data == null)
			{
				return string.Empty;
			}
			for (int i = 0; i < m_offerData.data.Length; i++)
			{
				DailyDealOfferItemData slot = m_offerData.data[i];
				if (slot == null || slot.slot != slotIndex || slot.data == null || slot.data.Length == 0)
				{
					continue;
				}
				int totalWeight = 0;
				for (int j = 0; j < slot.data.Length; j++)
				{
					totalWeight += slot.data[j].weight;
				}
				int roll = UnityEngine.Random.Range(0, totalWeight);
				for (int j = 0; j < slot.data.Length; j++)
				{
					roll -= slot.data[j].weight;
					if (roll < 0)
					{
						return slot.data[j].sku;
					}
				}
				return slot.data[slot.data.Length - 1].sku;
			}
			return string.Empty;
		}

		/// <summary>
		/// The reward entry for an item sku, typed by the inventory that holds it; null for a sku
		/// no inventory holds. Its currency is the item's soft price.
		/// </summary>
		public GameInventoryServices.InventoryDataRoot CreateInventoryData(string sku)
		{
			if (string.IsNullOrEmpty(sku))
			{
				return null;
			}
			GarageService garage = Services.Get<GarageService>();
			SkillCardService skillCards = Services.Get<SkillCardService>();
			SingleCarDataRoot item = garage.GetInventoryBySku(sku);
			if (item == null)
			{
				return null;
			}

			GameInventoryServices.InventoryDataRoot inventoryData = new GameInventoryServices.InventoryDataRoot();
			inventoryData.Sku = sku;
			if (skillCards.SkillCardData != null && skillCards.SkillCardData.IsItemExist(sku))
			{
				inventoryData.InventoryType = GameInventoryServices.InventoryTypeEnum.SKILL_CARD;
			}
			else if (garage.TrailData != null && garage.TrailData.IsItemExist(sku))
			{
				inventoryData.InventoryType = GameInventoryServices.InventoryTypeEnum.TRAIL;
			}
			else if (garage.TopperData != null && garage.TopperData.IsItemExist(sku))
			{
				inventoryData.InventoryType = GameInventoryServices.InventoryTypeEnum.TOPPER;
			}
			else if (garage.WheelData != null && garage.WheelData.IsItemExist(sku))
			{
				inventoryData.InventoryType = GameInventoryServices.InventoryTypeEnum.WHEEL;
			}
			else if (garage.GetCarInfoBySku(sku) != null)
			{
				inventoryData.InventoryType = GameInventoryServices.InventoryTypeEnum.SKIN;
			}
			else
			{
				inventoryData.InventoryType = GameInventoryServices.InventoryTypeEnum.GACHA;
			}

			inventoryData.CurrencyData = new GameInventoryServices.CurrencyData();
			inventoryData.CurrencyData.CurrencyType = "soft_currency";
			inventoryData.CurrencyData.Amount = item.data != null ? item.data.soft_currency : 0;
			return inventoryData;
		}
	}
}
