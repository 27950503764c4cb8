/*
 * Holds the in-app store table and fills in its derived fields. SetData stores the settings,
 * parses their type strings into enums and sends GetEconomyData. OnGotData is registered on event
 * 846 when an EventManager exists. It takes a GetEconomyData.Result, prices coin, energy and
 * coin-paid bill entries from its conversion tables, and runs the completion callback once.
 * Lookups scan the table linearly. IntegrateServerData overwrites amounts from server products,
 * and GetMaxExchangeAmountInOneDay combines the stored rules with the UTC weekday and the local
 * player's level.
 */
using System;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;

namespace ELNONEX.RB.Data
{
	public class IAPSettings
	{
		private IAPSettings.DataObject dataObj;

		/// <summary>
		/// Run once by OnGotData and then cleared; SetIAPSettingsCallBack replaces it.
		/// </summary>
		private Action _onIapSettingLoadingFinished;

		private EconomyConversionDataRoot economyCoversionData;

		private EconomyConversionRulesDataRoot economyCoversionRulesData;

		private ELNONEX.Event.EventListener m_listener;

		public IAPSettings.DataObject DataObj
		{
			get
			{
				return this.dataObj;
			}
		}

		public IAPSettings(Action onIapSettingLoadingFinished)
		{
			this._onIapSettingLoadingFinished = onIapSettingLoadingFinished;
			// Without a registered EventManager no listener is created, so OnGotData never runs
			// and prices stay as loaded.
			if (ELNONEX.Utils.Services.Has<ELNONEX.Event.EventManager>())
			{
				this.m_listener = new ELNONEX.Event.EventListener();
				this.m_listener.ListenForEvent(846, new ELNONEX.Event.EventListener.EventCallback(this.OnGotData), 0);
			}
		}

		public void SetData(IAPSettings.DataObject data)
		{
			this.dataObj = data;
			// Null clears the table without sending the economy request.
			if (this.dataObj != null)
			{
				// Parsing first sets purchaseEnumType and costEnumType before any reply to the
				// request below is handled.
				this.ParseEnum(data.datas);
				GetEconomyData.Send();
			}
		}

		private void ParseEnum(IAPSettings.Setting[] data)
		{
			for (int i = 0; i < data.Length; i++)
			{
				if (!string.IsNullOrEmpty(data[i].type))
				{
					try
					{
						// Enum.Parse is case-sensitive and also accepts numeric text, so "1" maps
						// to PurchaseCar. An empty or bad type leaves productEnumType at Purchase,
						// the enum's zero value.
						IAPSettings.EProductType eProductType = (IAPSettings.EProductType)Enum.Parse(typeof(IAPSettings.EProductType), data[i].type);
						data[i].productEnumType = eProductType;
					}
					catch (Exception ex)
					{
						RiDebug.LogError(ex.ToString());
						// A bad type skips purchaseType and costType for this entry, so both stay
						// None. A bad purchaseType likewise skips costType.
						continue;
					}
				}
				if (!string.IsNullOrEmpty(data[i].purchaseType))
				{
					try
					{
						IAPSettings.EItemType eItemType = (IAPSettings.EItemType)Enum.Parse(typeof(IAPSettings.EItemType), data[i].purchaseType);
						data[i].purchaseEnumType = eItemType;
					}
					catch (Exception ex)
					{
						RiDebug.LogError(ex.ToString());
						continue;
					}
				}
				if (!string.IsNullOrEmpty(data[i].costType))
				{
					try
					{
						IAPSettings.EItemType costEnumType = (IAPSettings.EItemType)Enum.Parse(typeof(IAPSettings.EItemType), data[i].costType);
						data[i].costEnumType = costEnumType;
					}
					catch (Exception ex)
					{
						RiDebug.LogError(ex.ToString());
					}
				}
			}
		}

		/// <summary>
		/// SetData with the settings read from their JSON text; null or empty text clears them.
		/// </summary>
		public void LoadFromJson(string json)
		{
			this.SetData(string.IsNullOrEmpty(json) ? null : UnityEngine.JsonUtility.FromJson<IAPSettings.DataObject>(json));
		}

		/// <summary>
		/// Walks the settings in table order.
		/// </summary>
		public System.Collections.Generic.List<IAPSettings.Setting>.Enumerator GetIter()
		{
			// Copies the element references into a new List. Without a DataObject, this walks an
			// empty list.
			return new System.Collections.Generic.List<IAPSettings.Setting>(this.dataObj != null ? this.dataObj.datas : new IAPSettings.Setting[0]).GetEnumerator();
		}

		public void SetIAPSettingsCallBack(Action onIapSettingLoadingFinished)
		{
			this._onIapSettingLoadingFinished = onIapSettingLoadingFinished;
		}

		private ELNONEX.Event.EventResult OnGotData(object evtData)
		{
			// A false bool payload ends here, as does a call before SetData has stored a table;
			// neither runs the callback.
			if (evtData is bool && !(bool)evtData)
			{
				return null;
			}
			if (this.dataObj == null)
			{
				return null;
			}
			// Both tables are kept: the conversions price the entries below, and the rules serve
			// GetMaxExchangeAmountInOneDay later.
			this.economyCoversionData = ((GetEconomyData.Result)evtData).conversions;
			this.economyCoversionRulesData = ((GetEconomyData.Result)evtData).rules;
			int num = this.dataObj.datas.Length;
			IAPSettings.Setting setting = null;
			for (int i = 0; i < num; i++)
			{
				setting = this.dataObj.datas[i];
				// Coins and Energy entries get a price from their amount through the tier tables;
				// Bills and None entries keep their price at this step.
				switch (setting.purchaseEnumType)
				{
				case IAPSettings.EItemType.Coins:
					setting.price = this.economyCoversionData.GetSoftCurrencyPrice(setting.amount);
					break;
				case IAPSettings.EItemType.Energy:
					setting.price = this.economyCoversionData.GetEnergyPrice(setting.amount);
					break;
				}
				// Bills paid with coins are forced to one unit, priced by the soft-to-hard table,
				// so the price is the cost of a single bill.
				if (setting.purchaseEnumType == IAPSettings.EItemType.Bills && setting.costEnumType == IAPSettings.EItemType.Coins)
				{
					setting.amount = 1;
					setting.price = this.economyCoversionData.GetSoft2HardCurrencyPrice(setting.amount);
				}
			}
			if (this._onIapSettingLoadingFinished != null)
			{
				this._onIapSettingLoadingFinished();
				// Cleared after the call so a later event does not run it again.
				this._onIapSettingLoadingFinished = null;
			}
			return null;
		}

		public int GetMaxExchangeAmountInOneDay()
		{
			// The rules are null until OnGotData has run, and the cap is 0 until then.
			if (this.economyCoversionRulesData == null)
			{
				UnityEngine.Debug.LogError("economyCoversionRulesData is null");
				return 0;
			}
			// Needs the local player's profile. For example, Wednesday in UTC is day 3, so the
			// result is dayMultiplier[2] times that level's amount.
			return this.economyCoversionRulesData.GetExchangeAmount(this.GetDayOfWeekIndex(), Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.level);
		}

		public int GetCount()
		{
			if (this.dataObj == null || this.dataObj.datas == null)
			{
				return 0;
			}
			return this.dataObj.datas.Length;
		}

		/// <summary>
		/// The linear scans return the first match, or null when there is none.
		/// </summary>
		public IAPSettings.Setting GetSetting(int id)
		{
			for (int i = 0; i < this.dataObj.datas.Length; i++)
			{
				if (this.dataObj.datas[i].id == id)
				{
					return this.dataObj.datas[i];
				}
			}
			return null;
		}

		public IAPSettings.Setting GetSettingAtIdx(int idx)
		{
			// An idx at or past GetCount, including any idx with no table loaded, returns null.
			if (idx < this.GetCount())
			{
				return this.dataObj.datas[idx];
			}
			return null;
		}

		public IAPSettings.Setting GetSettingByCarId(int carid)
		{
			for (int i = 0; i < this.dataObj.datas.Length; i++)
			{
				if (this.dataObj.datas[i].carId == carid)
				{
					return this.dataObj.datas[i];
				}
			}
			return null;
		}

		public IAPSettings.Setting GetSettingByProductId(string productId)
		{
			for (int i = 0; i < this.dataObj.datas.Length; i++)
			{
				// String == compares by value, so productId must match exactly, case included.
				if (this.dataObj.datas[i].productId == productId)
				{
					return this.dataObj.datas[i];
				}
			}
			return null;
		}

		public bool IsDailyDealProduct(string productId)
		{
			IAPSettings.Setting settingByProductId = this.GetSettingByProductId(productId);
			// An unknown productId reads as not a daily deal rather than as an error.
			return settingByProductId != null && settingByProductId.productEnumType == IAPSettings.EProductType.DailyDeal;
		}

		private void ModifySettingByProductId(SingleIapProductData p_serverProduct)
		{
			for (int i = 0; i < this.dataObj.datas.Length; i++)
			{
				// Every entry with the matching productId gets the amount, not just the first. The
				// amount is the first change's parsed m_data, so PostProcess must already have run
				// on the server data.
				if (this.dataObj.datas[i].productId == p_serverProduct.sku)
				{
					this.dataObj.datas[i].amount = p_serverProduct.changes[0].m_data;
				}
			}
		}

		public void IntegrateServerData(IapProductsData p_data)
		{
			if (p_data.products != null)
			{
				// Products with no matching setting change nothing.
				for (int i = 0; i < p_data.products.Length; i++)
				{
					this.ModifySettingByProductId(p_data.products[i]);
				}
			}
		}

		public static string GetItemTypeSpritePath(IAPSettings.EItemType itemType)
		{
			string result = string.Empty;
			// Bills and Coins map to icon paths; Energy and None give an empty string.
			if (itemType != IAPSettings.EItemType.Bills)
			{
				if (itemType == IAPSettings.EItemType.Coins)
				{
					result = "UI/Images/UZ_Icon_COINS";
				}
			}
			else
			{
				result = "UI/Images/UZ_Icon_BILLS";
			}
			return result;
		}

		private int GetDayOfWeekIndex()
		{
			DateTime now = DateTime.Now;
			// Uses the UTC weekday, numbered Monday 1 to Sunday 7 to fit GetExchangeAmount's 1 to
			// 7 range.
			switch (now.ToUniversalTime().DayOfWeek)
			{
			case DayOfWeek.Sunday:
				return 7;
			case DayOfWeek.Monday:
				return 1;
			case DayOfWeek.Tuesday:
				return 2;
			case DayOfWeek.Wednesday:
				return 3;
			case DayOfWeek.Thursday:
				return 4;
			case DayOfWeek.Friday:
				return 5;
			case DayOfWeek.Saturday:
				return 6;
			default:
				return 1;
			}
		}

		[Serializable]
		public enum EProductType
		{
			Purchase,
			PurchaseCar,
			Exchange,
			Gacha,
			DailyDeal
		}

		[Serializable]
		public enum EItemType
		{
			Coins,
			Bills,
			Energy,
			None
		}

		[Serializable]
		public class Setting
		{
			public int id;

			public string type;

			public string productId;

			public string androidProductId;

			public string iosProductId;

			public int amount;

			/// <summary>
			/// OnGotData overwrites this for coin, energy and coin-paid bill entries; other entries
			/// keep the loaded value.
			/// </summary>
			public float price;

			public string info;

			public string imageBackground;

			public string imageAtlas;

			public string purchaseType;

			public string costType;

			public int carId;

			public string sku;

			public int hard_currency;

			public int soft_currency;

			public string start_date;

			public string end_date;

			public IAPSettings.EProductType productEnumType;

			/// <summary>
			/// None stays when purchaseType was empty or failed to parse, and OnGotData then leaves
			/// this entry's price alone.
			/// </summary>
			public IAPSettings.EItemType purchaseEnumType = IAPSettings.EItemType.None;

			public IAPSettings.EItemType costEnumType = IAPSettings.EItemType.None;
		}

		[Serializable]
		public class DataObject
		{
			public IAPSettings.Setting[] datas;
		}
	}
}
