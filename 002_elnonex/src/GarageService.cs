/*
 * Holds the player's car inventory and the cosmetic inventories (trail, topper, wheel, explosion),
 * and runs the crate purchase, reveal and pending-gift flows on top of that data. State enters
 * only through the event callbacks registered in the constructor. Inventory events replace or page
 * in GarageData and rebuild the per-tag car buckets. Crate info fetched per tier is cached, and
 * that cache gates buying, progress counting and result handling. A crate result resolves the won
 * car, reports analytics and loads the car prefab, whose completion runs the stored purchase
 * callback and starts the reveal. Incoming gift lists auto-claim most categories, and only gifts
 * this service claimed are credited when the claim reply arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.RB.Data;
using ELNONEX.Res;
using ELNONEX.Service;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;
using PlayerManager = ELNONEX.PlayerManager;
using GiftData = ELNONEX.HTTPRequests.ClaimGift.GiftData;
using GachaData = ELNONEX.HTTPRequests.Gacha.GachaData;
using GachaInfoData = ELNONEX.HTTPRequests.GachaInfoData;

/// <summary>
/// Several members reach the service through Services.Get&lt;GarageService&gt;() instead of this,
/// so reads and writes only agree when this instance is the one registered there.
/// </summary>
public class GarageService 
{
	/// <summary>
	/// All fields below stay empty until the matching events fire, because these handlers are the
	/// only path by which inventory, crate and gift data reach the service.
	/// </summary>
	public GarageService(){
		m_eventListener = new GameEventListener();
		m_eventListener.ListenForEvent(EGameEvents.Network_GotGacha, OnGotGatcha, 0);
		m_eventListener.ListenForEvent(EGameEvents.Network_GotInventory, OnGotInventory);
		m_eventListener.ListenForEvent(EGameEvents.GarageService_GotGiftList, OnGotGiftList);
		m_eventListener.ListenForEvent(EGameEvents.Network_GotClaimGift, OnClaimedGift);
		m_eventListener.ListenForEvent(EGameEvents.GarageService_DiscardGiftList, OnDiscardGiftList);
		m_eventListener.ListenForEvent(EGameEvents.GarageService_GotAllTrailInventory, OnGotAllTrailInventory);
		m_eventListener.ListenForEvent(EGameEvents.GarageService_GotAllTrailInventoryDone, OnGotAllTrailInventoryDone);
		m_eventListener.ListenForEvent(EGameEvents.GarageService_GotAllTopperInventory, OnGotAllTopperInventory);
		m_eventListener.ListenForEvent(EGameEvents.GarageService_GotAllTopperInventoryDone, OnGotAllTopperInventoryDone);
		m_eventListener.ListenForEvent(EGameEvents.GarageService_GotAllWheelInventory, OnGotAllWheelInventory);
		m_eventListener.ListenForEvent(EGameEvents.GarageService_GotAllWheelInventoryDone, OnGotAllWheelInventoryDone);
		m_eventListener.ListenForEvent(EGameEvents.GarageService_GotAllExplosionInventory, OnGotAllExplosionInventory);
		m_eventListener.ListenForEvent(EGameEvents.GarageService_GotAllExplosionInventoryDone, OnGotAllExplosionInventoryDone);
		m_eventListener.ListenForEvent(EGameEvents.CarCollection_CarIconClicked, OnCarIconClicked);
	}
	
	/// <summary>
	/// MaxNumber follows the real tags, so its value of 4 equals the tag count and can bound a loop
	/// over them.
	/// </summary>
	public enum CollectionTag
	{
		Military,
		Flame_On,
		Police,
		Stealth,

		MaxNumber
	}

	public enum CarSlotLevel
	{
		None,
		Green,
		Blue,
		Purple,
		Gold,
		Platinum
	}

	/// <summary>
	/// MaxNumber equals 3, the number of crate kinds above it.
	/// </summary>
	public enum CrateType
	{
		Bronze,
		Silver,
		Gold,

		MaxNumber
	}

	/// <summary>
	/// The integer values 0 to 5 travel as the type argument of UpdateInventoryItem requests and
	/// come back to the switch in OnUpdateInventoryComplete, so reordering these members changes
	/// which inventory an update lands in.
	/// </summary>
	public enum GarageDataType
	{
		Car,
		Trail,
		Topper,
		Wheel,
		Explosion,
		SkillCard,
	}

	public enum BuyCarCurrencyType
	{
		SoftCurrency,
		PartCurrency,
		HardCurrency,
		IAP
	}


	/// <summary>
	/// GetCarModelSubTabs loops up to MaxNumber, so only the names before it, currently just
	/// AllCars, become sub-tabs.
	/// </summary>
	public enum VehicleModelTypeTag
	{
		AllCars,
		MaxNumber
	}
	
	public GarageData             CurrentGarageData                   {get{ return m_garageData; }}
	public CarLevelUpDataRoot     CarLevelUpInfo                   {get{ return m_carLevelUpInfo; }set{ m_carLevelUpInfo = value; }}
	public int                    GachaCarId                   {get{ return m_gachaCarId; }set{ m_gachaCarId = value; }}
	public long CarRepairEndTime			   {get{ return m_carRepairEndTime; }set{ m_carRepairEndTime = value; }}
	public int CurrentPreviewCarId {get{ return  m_currentPreviewCarId; } set{ m_currentPreviewCarId = value; } }
	public int CurrentPreviewCarUnitId {get { return m_currentPreviewCarUnitId; } set { m_currentPreviewCarUnitId = value; }}
	public int CurrentSelectedIconCarID {get; private set;}
	public GachaData             CurrentGachaData{get{ return gachaData; }}
    public int CurrentGachaTier { get { return m_curTier; } }

	/// <summary>
	/// Returns null until UpdateGachaItem or UpdateFTURGacha has cached info for the current tier.
	/// </summary>
	public GachaInfoData CurrentGachaInfoData { get { if (m_gachaInfoDatas.ContainsKey(m_curTier)) { return m_gachaInfoDatas[m_curTier]; } else { return null; } } }

	public GachaInfoData GetGachaInfoData(int tier) { if (m_gachaInfoDatas.ContainsKey(tier)) { return m_gachaInfoDatas[tier]; } else { return null; } }

	private GameEventListener     m_eventListener;
	private GarageData            m_garageData;
	/// <summary>
	/// Crate info keyed by tier, where key 0 is written by UpdateFTURGacha and the other keys by
	/// UpdateGachaItem; BuyGacha, AddGachaProgress and OnGotGatcha all need the key to exist before
	/// they can act.
	/// </summary>
	private Dictionary<int, GachaInfoData> m_gachaInfoDatas = new Dictionary<int, GachaInfoData>();
	/// <summary>
	/// Latest crate result, written either by SetCurrentGachaData or by OnGotGatcha from the
	/// network event.
	/// </summary>
	private ELNONEX.HTTPRequests.Gacha.GachaData gachaData;
	private CarLevelUpDataRoot		 m_carLevelUpInfo;
	/// <summary>
	/// Cars bucketed by SkillCardService.CarModelType names; it stays null until FilterCarData
	/// first runs, either on an inventory event or lazily from a getter.
	/// </summary>
	private Dictionary<string, List<SingleCarDataRoot>> m_filteredCarDatas;
	/// <summary>
	/// The same keys as m_filteredCarDatas, each mapped to the number of cars in its bucket.
	/// </summary>
	private Dictionary<string, int>				 m_filteredSubTabs;

	/// <summary>
	/// The prefab path appends ".prefab" to this prefix plus bodyResPath, and the bundle name is
	/// the same path lowercased without the extension; bodyResPath "Car1" gives
	/// "Assets/Bundles/Car/Car1.prefab" and "assets/bundles/car/car1".
	/// </summary>
	private const string   CAR_RES_PATH                        = "Assets/Bundles/Car/";

	private int m_gachaCarId = 0;
	private long m_carRepairEndTime;
	private int m_currentPreviewCarId;
	private int m_currentPreviewCarUnitId;

	/// <summary>
	/// Tier of the crate being bought or shown; OnGotGatcha uses it to check the cached info and to
	/// choose the analytics bucket, and Restart uses it to repeat the request.
	/// </summary>
	private int m_curTier = 0;

	private int m_pendingGiftCount = 0;
	public int PendingGiftCount { get { return m_pendingGiftCount; } }

	/// <summary>
	/// One-shot callback stored by BuyGacha and invoked then cleared in OnCarLoaded; a second
	/// BuyGacha before the prefab loads replaces the first callback.
	/// </summary>
	private Action OnGotGachaCallBack;

	private bool m_isDirectlyBuyCar;
	public bool IsDirectlyBuyCar
	{
		get { return m_isDirectlyBuyCar; }
		set { m_isDirectlyBuyCar = value; }
	}

	/// <summary>
	/// Walks cars in GetSortCarData order and selects the unit of the first owned entry; returns
	/// false when no inventory has arrived or no entry qualifies.
	/// </summary>
	public bool SelectFirstOwnedCar()
	{
		if (m_garageData == null)
		{
			return false;
		}

		var carDataArray = m_garageData.GetSortCarData();

		SingleCarDataRoot carData = null;
		SingleCarOwnerData ownerData = null;
		for (var i = 0; i < carDataArray.Length; ++i)
		{
			carData = carDataArray[i];
			// An owned flag without owner records is skipped, because selection needs
			// owner_data[0].unitId.
			if (carData == null || carData.data == null || carData.owner_data == null || carData.owner_data.Length == 0)
			{
				continue;
			}
			if (carData.owned)
			{
				ownerData = carData.owner_data[0];
				Services.Get<PlayerManager>().GetLocalPlayer(false).SetSelectedCarUnitId(ownerData.unitId);
				return true;
			}
		}

		return false;
	}

	private List<GiftData> m_pendingGifts;
	/// <summary>
	/// A null payload clears the pending list; otherwise the array is copied into a new list, so
	/// the later RemoveAt calls never touch the sender's array. A non-null payload of another type
	/// casts to null and the List constructor throws.
	/// </summary>
	private EventResult OnGotGiftList(object evtData)
	{
		if (evtData == null)
		{
			m_pendingGifts = null;
		}
		else
		{
			var giftDataList = evtData as GiftData[];
			m_pendingGifts = new List<GiftData>(giftDataList);
		}

		// Claimed gifts are not removed from m_pendingGifts, and the count below only counts the
		// "gacha" category, which CheckAndClaimGift never claims.
		CheckAndClaimGift(m_pendingGifts);

		m_pendingGiftCount = GetPendingGiftCounts(m_pendingGifts);
		return null;
	}

	/// <summary>
	/// True when any pending gift's gacha_level equals "ach_1" after double quotes are stripped, so
	/// a JSON-quoted value such as "\"ach_1\"" still matches.
	/// </summary>
	public bool HasPracticeGift()
	{
		var result = false;
		if (m_pendingGifts == null || m_pendingGifts.Count < 1)
		{
			return result;
		}

		for (var i = 0; i < m_pendingGifts.Count; ++i)
		{
			if (m_pendingGifts[i].data == null || m_pendingGifts[i].data.gacha_level == null)
			{
				continue;
			}
			if ( m_pendingGifts[i].data.gacha_level.Replace("\"", string.Empty) == "ach_1")
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// The payload must be a boxed int car id; the clicked car's sku is then removed from the
	/// locally saved unread items.
	/// </summary>
	private EventResult OnCarIconClicked(object data)
	{
		CurrentSelectedIconCarID = (int)data;

		LocalSavedGarageData.UnreadedItemsData.RemoveData(
			Services.Get<GarageService>().GetCarInfoById(CurrentSelectedIconCarID)
				.sku);

		return null;
	}

	/// <summary>
	/// Counts consecutive retries made by Restart; it is reset only after the limit is passed and
	/// the warning popup is shown.
	/// </summary>
	private int m_retryGetGarageDataCount = 0;
	private const int MAX_RETRY_CONUT = 5;

	/// <summary>
	/// A true payload drops only the head of the pending list, so pending gifts are consumed front
	/// to back, one per event; false or null leaves the list unchanged.
	/// </summary>
	private EventResult OnDiscardGiftList(object evtData)
	{
		if (evtData != null)
		{
			bool shouldRemove = (bool)evtData;
			if (shouldRemove && m_pendingGifts.Count > 0)
			{
				m_pendingGifts.RemoveAt(0);
			}
		}

		return null;
	}

	/// <summary>
	/// Raised by SendGachaRequest and lowered at the start of OnGotGatcha, so IsRequestGacha
	/// reports whether a crate request is in flight.
	/// </summary>
	private bool m_isRequestGacha = false;
	public bool IsRequestGacha { get { return m_isRequestGacha; } }

	public bool ShowQueuedGachaPrizes()
	{
		return false;
	}

	/// <summary>
	/// Counts pending gifts whose first change is an "inventory_own" of a car sku the garage knows
	/// and of which the player owns none. Only changes[0] is checked, and two gifts for the same
	/// unowned car count as 2.
	/// </summary>
	public int GetPendingUnlockCarCount()
	{
		if (m_pendingGifts == null || m_pendingGifts.Count < 1)
		{
			return 0;
		}

		var count = 0;
		for (var i = 0; i < m_pendingGifts.Count; ++i)
		{
			if(m_pendingGifts[i].changes == null || m_pendingGifts[i].changes.Length == 0)
			{
				continue;
			}
			if (m_pendingGifts[i].changes[0].kind == "inventory_own")
			{
				var sku = m_pendingGifts[i].changes[0].target;
				var garageService = Services.Get<GarageService>();
				var carSku = garageService.GetCarInfoBySku(sku);
				if (carSku == null)
				{
					continue;
				}
				if (carSku.ownedAmount == 0)
				{
					++count;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Stores the result and tier, resolves the won car from the first change, shows the loading
	/// overlay and loads the car prefab asynchronously; ReadyToShowGachaScreen continues once the
	/// prefab has loaded. Each failed lookup logs an error and returns before the overlay is turned
	/// on.
	/// </summary>
	public void ShowGachaScreen(ELNONEX.HTTPRequests.Gacha.GachaData gd, int tier, GachaInfoData gachaInfoData)
	{
		MainUiManager.Instance.ActiveEventSystem();
		
		if (FtueStatus.ShouldStart())
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.GachaWithoutTabbar_ForQuickMatch, null);
		}

		SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_GACHA_INTO, false, false, 0f, 0.5f, 0.5f);
		SoundManager.Instance.PlaySfxVolumeFade(false, SoundManager.SFX_DEFINE.SFX_IDLING_ENGINE, 0.5f, 0.0f, true, 0.5f, false, true);

		Services.Get<GarageService>().SetCurrentGachaData(gd);
		Services.Get<GarageService>().SetCurrentGachaTier(tier);

		// Reads the field set through the registered service just above, and assumes the gift
		// carries at least one change.
		var sku = gachaData.gift.changes[0].target;
		if (string.IsNullOrEmpty(sku))
		{
			RiDebug.LogError("Sku data is null");
			return;
		}

		var carData = Services.Get<GarageService>().GetCarInfoBySku(sku);
		if(carData == null)
		{
			RiDebug.LogError("SingleCarDataRoot data is null, sku : " + sku);
			return;
		}

		Services.Get<GarageService>().GachaCarId = carData.data.car_id;
		// A car id of 0 is treated as an unresolved car and stops the flow here.
		if(Services.Get<GarageService>().GachaCarId == 0)
		{
			RiDebug.LogError("GachaCarId is 0, sku : " + sku);
			return;
		}
		
		// The overlay stays up until ReadyToShowGachaScreen turns it off after the load completes.
		Services.Get<EventManager>().SendEvent((int) EGameEvents.LoadingSetActive, true);

		// m_gachaCarId is the backing field that the GachaCarId setter above wrote.
		var carRes = Services.Get<CarResSettings>().GetSetting(m_gachaCarId);
		Services.Get<ResourceManager>().LoadBundleAssetAsync(CAR_RES_PATH + carRes.bodyResPath + ".prefab", (CAR_RES_PATH + carRes.bodyResPath).ToLower(), ReadyToShowGachaScreen);

	}

	/// <summary>
	/// The loaded asset itself is not used here; reaching this callback only signals that the
	/// prefab is available before the crate screen opens with m_curTier as its segment index.
	/// </summary>
	private void ReadyToShowGachaScreen(AssetbundleAssets res, string assetName, object specificData)
	{
		Services.Get<EventManager>().SendEvent((int)EGameEvents.NewGachaScreen, null);
		Services.Get<EventManager>().SendEvent((int)EGameEvents.UpdateSegmentIndex, m_curTier);
		Services.Get<EventManager>().SendEvent((int)EGameEvents.LoadingSetActive, false);

	}

	public void SetCurrentGachaData(GachaData data)
	{
		gachaData = data;
	}

	public void SetCurrentGachaTier(int tier)
	{
		m_curTier = tier;
	}

	/// <summary>
	/// Tiers 1 to 3 map to the three profile progress counters; any other tier, including the tier
	/// 0 used by UpdateFTURGacha, reads as 0.
	/// </summary>
	public int GetGachaProgress(int tier)
	{
		int val = 0;
		switch (tier)
		{
			case 1:
				val =  Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.gacha_1_progress;
				break;
			case 2:
				val = Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.gacha_2_progress;
				break;
			case 3:
				val =  Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.gacha_3_progress;
				break;
		}
		return val;
	}

	/// <summary>
	/// Wraps progress only when it has gone past the maximum, keeping the remainder: current 7 with
	/// max 5 becomes 2, while current 5 with max 5 is left as it is. A max of 0 with positive
	/// progress throws DivideByZeroException, and tiers outside 1 to 3 are untouched.
	/// </summary>
	public void UpdateGachaProgress(int tier, int curProgress, int maxProgress)
	{
		if (curProgress > maxProgress)
		{
			switch (tier)
			{
				case 1:
				Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.gacha_1_progress = curProgress % maxProgress;
					break;
				case 2:
					Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.gacha_2_progress = curProgress % maxProgress;
					break;
				case 3:
					Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.gacha_3_progress = curProgress % maxProgress;
					break;
			}
		}
	}

	public bool CheckGachaInfoExist(int m_tier)
	{
		// The m_tier parameter is just the tier key to look up.
		return m_gachaInfoDatas != null && m_gachaInfoDatas.ContainsKey(m_tier);
	}

	/// <summary>
	/// Below the maximum, the tier's counter goes up by one and the method returns false; at or
	/// above it, the counter resets to 0 and the method returns true. With max 5: 4 becomes 5 and
	/// returns false, then 5 becomes 0 and returns true. A tier without cached info throws
	/// KeyNotFoundException.
	/// </summary>
	public bool AddGachaProgress(int tier)
	{
		int curProgress = GetGachaProgress(tier);
		int maxProgress = m_gachaInfoDatas[tier].max_progress;
		var reset = false;
		if (curProgress < maxProgress)
		{
			switch (tier)
			{
				case 1:
					Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.gacha_1_progress++;
					break;
				case 2:
					Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.gacha_2_progress++;
					break;
				case 3:
					Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.gacha_3_progress++;
					break;
			}
		}
		else
		{
			reset = true;
			switch (tier)
			{
				case 1:
					Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.gacha_1_progress = 0;
					break;
				case 2:
					Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.gacha_2_progress = 0;
					break;
				case 3:
					Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.gacha_3_progress = 0;
					break;
			}
		}

		return reset;
	}
	

	/// <summary>
	/// Fetches tier 0 info and caches it under key 0, replacing any earlier entry, without touching
	/// any view.
	/// </summary>
	public void UpdateFTURGacha()
	{
		int tier = 0;

		ELNONEX.HTTPRequests.GetGachaInfo.Send(tier, 
			delegate (GachaInfoData data)
			{
				m_gachaInfoDatas[0] = data;
			}
		);
	}

	/// <summary>
	/// Shows the view's loading state, requests the tier's info and, in the callback, lays out the
	/// crate card. Tiers above 2 are shown greyed out with "coming soon", and because the callback
	/// returns before the caching step, their info is never stored, so BuyGacha rejects them.
	/// </summary>
	public void UpdateGachaItem(GarageGachaItemView view, int tier)
	{
		view.SetLoadingScreenActive(true);

		ELNONEX.HTTPRequests.GetGachaInfo.Send(tier, 
            delegate(GachaInfoData data)
            {
				bool isHardCurry = data.currency == "hard_currency";
				bool isAvailable = true;		// new requirement, only allows selection of 1st three crates
				if(tier > 2)
				{
					isAvailable = false;
				}
				int progress = Services.Get<GarageService>().GetGachaProgress(tier);
				Services.Get<GarageService>().UpdateGachaProgress(tier, progress, data.max_progress);
                // Exact equality, so only a full bar swaps the paid buy button for the free one;
                // for example, progress 10 of 10 shows the free button.
                bool isMaxProgress = progress == data.max_progress;
				// With max 5 and progress 2, the bar is 0.4; a max of 0 leaves the bar at 0
				// instead of dividing by zero.
				float proggressBarSize = 0f;
				if(data.max_progress > 0)
				{
					proggressBarSize = (float)progress / data.max_progress;
				}
                //update UI
                view.SetLoadingScreenActive(false);
				view.SetCrateBG(tier);
				view.SetCrateTitleBG(tier);
				view.SetCrateTitleText(tier);
				view.SetDiscriptionButtonActionData(tier);

				// Unavailable crates show only the coming-soon text and the grey background;
				// available ones show exactly one of the two buy buttons plus the progress panel.
				view.SetCommingSoonTextActive(!isAvailable);
				view.SetBuyButtonActive(!isMaxProgress && isAvailable);
				view.SetFreeBuyButtonActive(isMaxProgress && isAvailable);
				view.SetProgressPanelActive(isAvailable);
				view.SetBackgroundGray(!isAvailable);

				if (!isAvailable)
				{
					return;
				}

				view.SetCrateIcon(tier);
				view.SetCrateEffect(tier);

				view.SetBillIconActive(isHardCurry);
				view.SetCoinIconActive(!isHardCurry);
				view.SetPriceText(data.price.ToString());

				view.SetProgressText(string.Format(
					"{0}/{1}", progress, data.max_progress));
				view.SetProgressBarSize(proggressBarSize);

                //Setup callback
                view.SetRIButtonActionId(tier);

                // The cache is filled only after the UI is set, so BuyGacha for this tier works
                // only once this callback has run.
                if (m_gachaInfoDatas.ContainsKey(tier))
                {
                    m_gachaInfoDatas[tier] = data;
                }
                else
                {
                    m_gachaInfoDatas.Add(tier, data);
                }
            }
		);
	}

	/// <summary>
	/// Needs cached info for the tier. The paid path checks hard currency, asks for confirmation
	/// and, on confirm, deducts the price, records the tier, shows loading and sends the request;
	/// the free path skips the check and the popup. The callback is stored before any early return,
	/// so it stays pending after a refused purchase.
	/// </summary>
	public void BuyGacha(
		int tier, 
		bool isFree,
		Action callback = null)
	{
		if (!m_gachaInfoDatas.ContainsKey(tier))
		{
			RiDebug.LogErrorFormat("Invalid gacha tier {0}", tier);
			return;
		}
		var data = m_gachaInfoDatas[tier];
		OnGotGachaCallBack = callback;

		// NeedToShowNotEnoughCurrencyDialog is called with "hard_currency", and the purchase ends
		// here whenever it reports that the dialog is needed.
		if (!isFree && PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(data.price, "hard_currency"))
		{
			return;
		}

		if (!isFree)
		{
			PopupManager.Instance.LoadDialoguePopup(p_popup =>
				{
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize("Buy Crate"));
					p_popup.SetBodyText(LocalizationManager.LocalizeFormat("Are you sure you want to purchase this crate for {0}?",
						data.price.ToString()));
					p_popup.SetButtonCount(2);
					p_popup.SetRightButtonCallback(delegate
					{
						// The price is charged by adding its negative before the request is sent;
						// m_curTier changes only on confirm, so cancelling leaves the previous
						// tier in place.
						Services.Get<PlayerManager>().GetLocalPlayer(false).AddGold(-data.price, "gacha", "0",
							true);
						m_curTier = tier;
						Services.Get<EventManager>().SendEvent((int)EGameEvents.LoadingSetActive, true);
						SendGachaRequest(tier);
					});
				}
			);
		}
		else
		{
			Services.Get<PlayerManager>().GetLocalPlayer(false).AddGold(-data.price, "gacha", "0",
				true);
			m_curTier = tier;
			Services.Get<EventManager>().SendEvent((int)EGameEvents.LoadingSetActive, true);
			SendGachaRequest(tier);
		}
        
	}

	/// <summary>
	/// Only raises the in-flight flag that OnGotGatcha later lowers.
	/// </summary>
	private void SendGachaRequest(int tier)
    {
        m_isRequestGacha = true;
	}

	/// <summary>
	/// The payload is cast directly to GachaData, so a payload of another type throws. A null
	/// result or a tier without cached info ends handling with the in-flight flag already cleared.
	/// </summary>
	private EventResult OnGotGatcha(object evtData)
	{
		m_isRequestGacha = false;
	
		gachaData = (GachaData)evtData;

		if (gachaData == null)
		{
			return null;
		}

		if (!CheckGachaInfoExist(m_curTier))
		{
			return null;
		}

		// Only the first change is inspected: "inventory_own" means a car was won, and any other
		// kind is treated as a currency prize whose amount is parsed below.
		var isCar = gachaData.gift.changes[0].kind == "inventory_own";

		if (isCar)
		{
			Services.Get<PlayerManager>().GetLocalPlayer(false).WonCarCount++;
			Services.Get<PlayerManager>().GetLocalPlayer(false).SendStats();

			// m_gachaCarId is updated only when the sku resolves, and each failure branch below
			// returns before the prefab load.
			var carRoot = GetCarInfoBySku(gachaData.gift.changes[0].target);
			if (carRoot != null && carRoot.data != null)
			{
				m_gachaCarId = carRoot.data.car_id;
			}

			var sku = gachaData.gift.changes[0].target;
			if (string.IsNullOrEmpty(sku))
			{
				RiDebug.LogError("Sku data is null");
				// Schedules another request through Restart instead of failing outright, up to the
				// retry limit.
				Restart();
				return null;
			}

			if (carRoot == null)
			{
				RiDebug.LogError("SingleCarDataRoot data is null, sku : " + sku);
				Restart();
				return null;
			}

			Services.Get<GarageService>().GachaCarId = carRoot.data.car_id;
			if (Services.Get<GarageService>().GachaCarId == 0)
			{
				RiDebug.LogError("GachaCarId is 0, sku : " + sku);
				Restart();
				return null;
			}
		}

		// Outside the first-time flow, crate analytics are reported; during it, only the paid
		// amount is logged, under "ftue".
		if (!FtueStatus.ShouldStart())
		{
			var cost = gachaData.cost;
			var gold = 0;
			if (!isCar)
			{
				// A currency prize amount that does not parse leaves gold at 0, which also skips
				// the coin-received event below.
				int.TryParse(gachaData.gift.changes[0].data, out gold);
			}
			else
			{
				Services.Get<CountlyService>().SendCarCount();
			}

			// Tiers 1, 2 and 3 report as bronze, silver and gold crates; other tiers send no crate
			// event.
			switch (m_curTier)
			{
				case 1:
					Services.Get<CountlyService>().SendStoreCrateBronze(cost, gold);
					break;
				case 2:
					Services.Get<CountlyService>().SendStoreCrateSilver(cost, gold);
					break;
				case 3:
					Services.Get<CountlyService>().SendStoreCrateGold(cost, gold);
					break;
			}

			Services.Get<CountlyService>().SendGoldPlayerPaid("gacha", cost);

			if (gold > 0)
			{
				Services.Get<CountlyService>().SendCoinPlayerGot("gacha", gold);
			}
		}
		else
		{
			Services.Get<CountlyService>().SendGoldPlayerPaid("ftue", gachaData.cost);
		}

		var carRes = Services.Get<CarResSettings>().GetSetting(m_gachaCarId);
		Services.Get<ResourceManager>().LoadBundleAssetAsync(CAR_RES_PATH + carRes.bodyResPath + ".prefab", (CAR_RES_PATH + carRes.bodyResPath).ToLower(), this.OnCarLoaded);
		return null;
	}

	/// <summary>
	/// While the counter is at most MAX_RETRY_CONUT, each call waits one second, resends the
	/// request for m_curTier and increments the counter. Once past the limit, the counter resets
	/// and a warning popup offers a forced engine restart.
	/// </summary>
	private void Restart()
	{
		if (m_retryGetGarageDataCount <= MAX_RETRY_CONUT)
		{
			RiDebug.LogColor("[Retry Get Gacha Data]", "green", " Tier :  " + m_curTier);
			m_retryGetGarageDataCount++;
			Services.Get<TimerManager>().Schedule(1f, delegate
			{
				SendGachaRequest(m_curTier); 
				
			});

		}
		else
		{
			m_retryGetGarageDataCount = 0;
			PopupManager.Instance.LoadDialoguePopup(p_popup =>
				{
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize("Warning"));
					p_popup.SetBodyText(LocalizationManager.Localize("Unable to retrieve new prize information, please try again later."));
					p_popup.SetRightButtonCallback(delegate
					{
						RiDebug.LogError(
							"Failed to get gacha data more than 5 times, Restart Engine!!!");
						Services.Get<EventManager>().SendEvent((int) EGameEvents.ForceRestart, null);
					});
				}
			);
		}
	}

	/// <summary>
	/// Runs after the won car's prefab has loaded: it fires the purchase callback once, then starts
	/// the prize reveal and hides the loading overlay.
	/// </summary>
	private void OnCarLoaded(AssetbundleAssets res, string assetName, object specificData)
	{
		if (OnGotGachaCallBack != null)
		{
			OnGotGachaCallBack.Invoke();
			OnGotGachaCallBack = null;
		}

		Services.Get<EventManager>().SendEvent((int) EGameEvents.LobbyToPrizeReveal,null);
		Services.Get<EventManager>().SendEvent((int) EGameEvents.LoadingSetActive, false);
	}

	/// <summary>
	/// Replaces the whole car inventory and rebuilds the tag buckets; the direct cast throws if the
	/// payload is not GarageData.
	/// </summary>
	private EventResult OnGotInventory(object eventData)
	{
		m_garageData = (GarageData)eventData;
		FilterCarData();

		return null;
	}

	/// <summary>
	/// Unlike the sku lookups below, this has no null guard, so calling it before inventory arrives
	/// throws NullReferenceException.
	/// </summary>
	public SingleCarDataRoot GetCarInfoById(int carId)
	{
		return m_garageData.GetCarInfoById(carId);
	}

	public SingleCarOwnerData GetCarOwnerDataByUnitId(int carId, int unitId)
	{
		return m_garageData.GetCarInfoByUnitId(carId, unitId);
	}

	/// <summary>
	/// Each sku lookup for a category logs an error and returns null when that category has not
	/// been loaded yet.
	/// </summary>
	public SingleCarDataRoot GetCarInfoBySku(string sku)
	{
		if (m_garageData == null)
		{
			RiDebug.LogError("Missing car data");
			return null;
		}
		return m_garageData.GetItemBySku(sku);
	}

	public SingleCarDataRoot GetTrailInfoBySku(string sku)
	{
		if (m_trailData == null)
		{
			RiDebug.LogError("Missing trail data");
			return null;
		}
		return m_trailData.GetItemBySku(sku);
	}

	public SingleCarDataRoot GetWheelInfoBySku(string sku)
	{
		if (m_wheelData == null)
		{
			RiDebug.LogError("Missing wheel data");
			return null;
		}
		return m_wheelData.GetItemBySku(sku);
	}

	public SingleCarDataRoot GetTopperInfoBySku(string sku)
	{
		if (m_topperData == null)
		{
			RiDebug.LogError("Missing topper data");
			return null;
		}
		return m_topperData.GetItemBySku(sku);
	}
	public SingleCarDataRoot GetExplosionInfoBySku(string sku)
	{
		if (m_explosionData == null)
		{
			RiDebug.LogError("Missing explosion data");
			return null;
		}
		return m_explosionData.GetItemBySku(sku);
	}
	public SingleCarDataRoot GetCarDataByUnitId(int carUnitId)
	{
		return m_garageData.GetCarInfoByUnitId(carUnitId);
	}

	public void SetSelectedCarAsFtueCar(int carUnitId)
	{
		Services.Get<MainGameDataManager>().SetSelectedCarUnitId(carUnitId);
	}

	/// <summary>
	/// Sums ownedAmount across all cars, adding one per owned unit, so cars held 2 and 3 times give
	/// 5; zero or negative amounts add nothing.
	/// </summary>
	public int GetPlayersCarNumber()
	{
		var sum = 0;
		var items = m_garageData.GetSortCarData();
		for (var i = 0; i < items.Length; ++i)
		{
			var count = items[i].ownedAmount;
			for (var j = 0; j < count; ++j)
			{
				sum++;
			}
		}
		return sum;
	}

	/// <summary>
	/// Valid tiers are 0 to 6, and nextLevel 2 to 10 maps to level index nextLevel - 1, so level 2
	/// reads levels[1]. m_carLevelUpInfo must already be set through CarLevelUpInfo, or this
	/// throws.
	/// </summary>
	public CarLevelUpInfoData GetNextLevelUpData(int tier, int nextLevel)
	{
		if(tier < 0 || tier > 6)
		{
			RiDebug.LogError("Tier must be within 0~6, tier : " + tier);
			return null;
		}

		if(nextLevel < 2 || nextLevel > 10)
		{
			RiDebug.LogError("Next level must be within 2~10, next level : " + nextLevel);
			return null;
		}

		if(m_carLevelUpInfo.tiers[tier].levels[nextLevel - 1].upgrade == null)
		{
			RiDebug.LogError("No upgrade backend data.");
			return null;
		}

		return m_carLevelUpInfo.tiers[tier].levels[nextLevel - 1].upgrade;
	}

	/// <summary>
	/// levelUps is used directly as the level index, 0 to 9, so 0 reads the base level's max
	/// damage.
	/// </summary>
	public int GetMaxDamage(int tier, int levelUps)
	{
		if(tier < 0 || tier > 6)
		{
			RiDebug.LogError("Tier must be within 0~6, tier : " + tier);
			return 0;
		}

		if(levelUps < 0 || levelUps > 9)
		{
			RiDebug.LogError("Levelup must be within 0~9, level : " + levelUps);
			return 0;
		}

		return m_carLevelUpInfo.tiers[tier].levels[levelUps].max_damage;
	}

	/// <summary>
	/// instant chooses between the instant repair cost and the regular one; an out-of-range tier
	/// returns 0 rather than failing.
	/// </summary>
	public int GetRepairCost(int tier, bool instant)
	{
		if(tier < 0 || tier > 6)
		{
			RiDebug.LogError("Tier must be within 0~6, tier : " + tier);
			return 0;
		}

		if(instant)
		{
			return m_carLevelUpInfo.tiers[tier].repair.instant_cost;
		}
		return m_carLevelUpInfo.tiers[tier].repair.cost;
	}

	public int GetRepairTakeTime(int tier)
	{
		if(tier < 0 || tier > 6)
		{
			RiDebug.LogError("Tier must be within 0~6, tier : " + tier);
			return 0;
		}

		return m_carLevelUpInfo.tiers[tier].repair.time;
	}

	public SingleCarDataRoot[] GetCanBePurchasedByCoinsData()
	{
		return m_garageData.GetCanBePurchasedByCoinsData();
	}

	public int GetCanBePurchasedByCoinsDataCount()
	{
		var dataInfo = m_garageData.GetCanBePurchasedByCoinsData();
		return  dataInfo != null ? dataInfo.Length : 0;
	}

	/// <summary>
	/// Counts only non-null gifts in the "gacha" category, which CheckAndClaimGift leaves
	/// unclaimed; a null list counts as 0.
	/// </summary>
	public int GetPendingGiftCounts(List<GiftData> pendingGifts)
	{
		if(pendingGifts == null)
		{
			return 0;
		}

		var giftCount = 0;
		GiftData data = null;
		for (var i = 0; i < pendingGifts.Count; ++i)
		{
			data = pendingGifts[i];
			if (data == null)
			{
				continue;
			}

			if (data.category == "gacha" )
			{
				giftCount += 1;
			}
		}

		return giftCount;
	}

	/// <summary>
	/// Gifts in the gacha, referral_levelup and event_end_rewards categories stay pending; every
	/// other gift id goes into a single claim request. The ids are recorded first, so OnClaimedGift
	/// credits only gifts claimed here.
	/// </summary>
	public void CheckAndClaimGift(List<GiftData> pendingGifts)
	{
		if (pendingGifts == null || pendingGifts.Count <= 0)
		{
			return;
		}

		GiftData data = null;
		var claimGiftList = new List<int>();
		for (var i = 0; i < pendingGifts.Count; ++i)
		{
			data = pendingGifts[i];
			if (data == null)
			{
				continue;
			}
			if (data.category != "gacha" && 
			    data.category != "referral_levelup" &&
			    data.category != "event_end_rewards")
			{
				claimGiftList.Add(data.id);
			}
		}

		if (claimGiftList.Count > 0)
		{
			m_claimingGiftIds.AddRange(claimGiftList);
			ELNONEX.HTTPRequests.ClaimGift.Send(claimGiftList);
		}
	}

	/// <summary>
	/// Holds one entry per claimed id; if the same list is claimed twice before a reply, the id
	/// appears twice and can be matched twice.
	/// </summary>
	private List<int> m_claimingGiftIds = new List<int>();
	// The gifts claimed above credit their currencies to the game's balance, as the server did.
	private EventResult OnClaimedGift(object evtData)
	{
		foreach (GiftData gift in (GiftData[])evtData)
		{
			if (!m_claimingGiftIds.Remove(gift.id) || gift.changes == null)
			{
				continue;
			}
			foreach (var change in gift.changes)
			{
				int amount;
				if (change.kind != "profile_inc" || !int.TryParse(change.data, out amount))
				{
					continue;
				}
				var player = Services.Get<PlayerManager>().GetLocalPlayer(false);
				if (change.target == "soft_currency")
				{
					player.AddCoin(amount, "gift");
				}
				else if (change.target == "hard_currency")
				{
					player.AddGold(amount, "gift");
				}
				else if (change.target == "parts_currency")
				{
					player.AddPart(amount, "gift", string.Empty);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Page size for the paged inventory requests; offsets step 0, 40, 80 and so on until the
	/// server sends the matching Done event.
	/// </summary>
	public static int          MAX_REQUEST_ITEMS       = 40;

	private int m_currentCarItemOffset = 0;

    public int GetFreeSlotCount()
    {
	    return m_garageData != null ? m_garageData.FreeSlotCount() : 0;
    }

    public void RemoveOneByItemId(int p_itemId, int unitID)
	{
		if (m_garageData != null)
		{
			m_garageData.RemoveOneByItemId(p_itemId, unitID);
		}
	}

    public SingleCarDataRoot GetCarInfoByItemId(int p_itemId)
	{
		return m_garageData != null ? m_garageData.GetCarInfoByItemId(p_itemId) : null;
    }

    public void UpdateCarLockStatus(StadiumDataRoot p_stadiumData)
	{
		if (m_garageData != null)
		{
			m_garageData.UpdateCarLockStatus(p_stadiumData);
		}
	}

	public SingleCarOwnerData GetCarInfoByUnitId(int carId, int unitId)
	{
		return m_garageData != null ? m_garageData.GetCarInfoByUnitId(carId, unitId) : null;
	}

	public int GetCarSellingPrice(int tier)
	{
		if (m_carLevelUpInfo != null && m_carLevelUpInfo.tiers != null)
		{
			for (var i = 0; i < m_carLevelUpInfo.tiers.Count(); ++i)
			{
				if (m_carLevelUpInfo.tiers[i].tier == tier)
				{
					return m_carLevelUpInfo.tiers[i].selling_price;
				}
			}
		}
		
		return 0;
	}

	/// <summary>
	/// Requires FilterCarData to have run and the tag to be a bucket key; otherwise this throws. It
	/// sums ownedAmount over owned cars in the bucket.
	/// </summary>
	public int GetCountOfOwnedCarByTag(string tag)
	{
		int carCt = 0;
		for (var i = 0; i < m_filteredCarDatas[tag].Count; ++i)
		{
			if (m_filteredCarDatas[tag][i].owned)
			{
				carCt += m_filteredCarDatas[tag][i].ownedAmount;
			}
		}
		return carCt;
	}

	/// <summary>
	/// Builds the buckets on first use; an unknown tag returns null, and the returned array is a
	/// fresh copy of the bucket.
	/// </summary>
	public SingleCarDataRoot[] GetCarDataByTag(string tag)
	{
		if(m_filteredCarDatas == null)
		{
			FilterCarData();
		}
		return m_filteredCarDatas.ContainsKey(tag) ? m_filteredCarDatas[tag].ToArray() : null;
	}

	public List<string> GetCarModelSubTabs()
	{
		var subTabs = new List<string>();
		for (var index = 0; index < (int) VehicleModelTypeTag.MaxNumber; index++)
		{
			var type = (VehicleModelTypeTag) index;
			subTabs.Add(type.ToString());
		}
		return subTabs;
	}

	/// <summary>
	/// Only tags with at least one car become texture sub-tabs.
	/// </summary>
	public List<string> GetCarTextureSubTabs()
	{
		if (m_filteredSubTabs == null)
		{
			FilterCarData();
		}
		var subTabs = new List<string>();
		foreach (var key in m_filteredSubTabs)
		{
			if (key.Value > 0)
			{
				subTabs.Add(key.Key);
			}
		}
		return subTabs;
	}

	/// <summary>
	/// Rebuilds both dictionaries from the current inventory, one key per
	/// SkillCardService.CarModelType name; it reuses the existing dictionaries when both already
	/// exist. Missing inventory logs an error and leaves the previous buckets untouched.
	/// </summary>
	private void FilterCarData()
	{
		if (m_garageData == null)
		{
			RiDebug.LogError(" Can not find Garage Data!!! ");
			return;
		}

		// Both dictionaries are allocated together so they always share the same key set.
		if(m_filteredCarDatas == null || m_filteredSubTabs == null)
		{
			m_filteredCarDatas = new Dictionary<string, List<SingleCarDataRoot>>();
			m_filteredSubTabs = new Dictionary<string, int>();
		}
		else
		{
			m_filteredCarDatas.Clear();
			m_filteredSubTabs.Clear();
		}

		var tabNames = Enum.GetNames(typeof(SkillCardService.CarModelType));
		var length = tabNames.Length;
		for (int i = 0; i < length; i++)
		{
			m_filteredCarDatas.Add(tabNames[i], m_garageData.GetCarDataByTag(tabNames[i]));
			m_filteredSubTabs.Add(tabNames[i], m_garageData.GetCarDataByTag(tabNames[i]).Count);
		}
	}

	// car data

	private EventResult OnGotAllInventory(object eventData)
	{
		// Each page is appended to the accumulated data, and the next page is requested at offset
		// plus MAX_REQUEST_ITEMS, so the loop continues until the Done event arrives.
		var garageData = eventData as GarageData;
		GarageData.AppendGarageData(ref m_garageData, garageData);

		m_currentCarItemOffset += MAX_REQUEST_ITEMS;
		ELNONEX.HTTPRequests.GetAllInventory.Send(m_currentCarItemOffset);
		return null;
	}

	/// <summary>
	/// Post-processes the accumulated inventory and resets the offset so a later paging run starts
	/// again at 0.
	/// </summary>
	private EventResult OnGotAllInventoryDone(object eventData)
	{

		if (m_garageData != null)
		{
			m_garageData.PostProcess();
			m_currentCarItemOffset = 0;
		}
		

        return null;
	}


	private GarageData            m_trailData;
	private int m_currentTrailItemOffset = 0;

	/// <summary>
	/// Drops the accumulated trail data and resets the offset so the next paging run starts from
	/// scratch.
	/// </summary>
	public void ClearTrailData()
	{
		m_currentTrailItemOffset = 0;
		m_trailData = null;
	}

	public GarageData TrailData
	{
		get{ return m_trailData; }
	}

	/// <summary>
	/// Replaces the trail data wholesale instead of appending a page.
	/// </summary>
	private EventResult OnGotTrailInventory(object eventData)
	{
		m_trailData = eventData as GarageData;
        return null;
	}

	/// <summary>
	/// Same paging loop as the car inventory, applied to trails.
	/// </summary>
	private EventResult OnGotAllTrailInventory(object eventData)
	{
		var garageData = eventData as GarageData;
		GarageData.AppendGarageData(ref m_trailData, garageData);

		m_currentTrailItemOffset += MAX_REQUEST_ITEMS;

		ELNONEX.HTTPRequests.GetAllTrailInventory.Send(m_currentTrailItemOffset);

		return null;
	}

	private EventResult OnGotAllTrailInventoryDone(object eventData)
	{
		if (m_trailData != null)
		{
			m_trailData.PostProcess();
			m_currentTrailItemOffset = 0;
		}

		return null;
	}


	// topper data
	private const string m_defaultTopperSku = "None";
	/// <summary>
	/// InstallSelectedCarItem treats the default topper sku as meaning no topper.
	/// </summary>
	private const string m_defaultTopperImageName = "None";
	private const string m_defaultTopperImageAtlas  = "TopperAtlas1";

	private GarageData            m_topperData;
	private int m_currentTopperItemOffset = 0;

	public void ClearTopperData()
	{
		m_currentTopperItemOffset = 0;
		m_topperData = null;
	}

	/// <summary>
	/// A selected topper sku equal to this value causes InstallSelectedCarItem to remove the
	/// topper.
	/// </summary>
	public string GetDefaultTopperSku()
	{
		return m_defaultTopperSku;
	}

	public string GetDefaultTopperImageName()
	{
		return m_defaultTopperImageName;
	}

	public string GetDefaultTopperImageAtlas()
	{
		return m_defaultTopperImageAtlas;
	}

	public GarageData TopperData
	{
		get{ return m_topperData; }
	}

	private EventResult OnGotTopperInventory(object eventData)
	{
		m_topperData = eventData as GarageData;
		return null;
	}

	/// <summary>
	/// Same paging loop, applied to toppers.
	/// </summary>
	private EventResult OnGotAllTopperInventory(object eventData)
	{
		var garageData = eventData as GarageData;
		GarageData.AppendGarageData(ref m_topperData, garageData);

		m_currentTopperItemOffset += MAX_REQUEST_ITEMS;

		ELNONEX.HTTPRequests.GetAllTopperInventory.Send(m_currentTopperItemOffset);
		return null;
	}

	private EventResult OnGotAllTopperInventoryDone(object eventData)
	{
		if (m_topperData != null)
		{
			m_topperData.PostProcess();
			m_currentTopperItemOffset = 0;
		}
		

		return null;
	}

	// wheel data
	private const string m_defaultWheelSku = "Default";
	private const string m_defaultWheelImageName = "Default";
	private const string m_defaultWheelImageAtlas = "Default";

	private GarageData            m_wheelData;
	private int m_currentWheelItemOffset = 0;

	public void ClearWheelData()
	{
		m_currentWheelItemOffset = 0;
		m_wheelData = null;
	}

	public string GetDefaultWheelSku()
	{
		return m_defaultWheelSku;
	}

	public string GetDefaultWheelImageName()
	{
		return m_defaultWheelImageName;
	}

	public string GetDefaultWheelImageAtlas()
	{
		return m_defaultWheelImageAtlas;
	}

	public GarageData WheelData
	{
		get{ return m_wheelData; }
	}

	private EventResult OnGotWheelInventory(object eventData)
	{
		m_wheelData = eventData as GarageData;
		return null;
	}

	/// <summary>
	/// Same paging loop, applied to wheels.
	/// </summary>
	private EventResult OnGotAllWheelInventory(object eventData)
	{
		var garageData = eventData as GarageData;
		GarageData.AppendGarageData(ref m_wheelData, garageData);

		m_currentWheelItemOffset += MAX_REQUEST_ITEMS;

		ELNONEX.HTTPRequests.GetAllWheelInventory.Send(m_currentWheelItemOffset);
		return null;
	}

	private EventResult OnGotAllWheelInventoryDone(object eventData)
	{
		if (m_wheelData != null)
		{
			m_wheelData.PostProcess();
			m_currentWheelItemOffset = 0;
		}
	

		return null;
	}
	// explosion data

	private GarageData            m_explosionData;
	private int m_currentExplosionItemOffset = 0;

	public void ClearExplosionData()
	{
		m_currentExplosionItemOffset = 0;
		m_explosionData = null;
	}

	public GarageData ExplosionData
	{
		get{ return m_explosionData; }
	}

	private EventResult OnGotExplosionInventory(object eventData)
	{
		m_explosionData = eventData as GarageData;
		return null;
	}

	/// <summary>
	/// Same paging loop, applied to explosions.
	/// </summary>
	private EventResult OnGotAllExplosionInventory(object eventData)
	{
		var garageData = eventData as GarageData;
		GarageData.AppendGarageData(ref m_explosionData, garageData);

		m_currentExplosionItemOffset += MAX_REQUEST_ITEMS;
		ELNONEX.HTTPRequests.GetAllExplosionInventory.Send(m_currentExplosionItemOffset);
		return null;
	}

	private EventResult OnGotAllExplosionInventoryDone(object eventData)
	{
		if (m_explosionData != null)
		{
			m_explosionData.PostProcess();
			m_currentExplosionItemOffset = 0;
		}

		return null;
	}

	/// <summary>
	/// Wraps a single sku in a list so it goes through the same grouping and request path.
	/// </summary>
	public void UpdateInventoryItemsBySku(string sku)
	{
		var skuList = new List<string>() {sku};
		UpdateAllInventoryItemsBySku(skuList);
	}
	/// <summary>
	/// Each sku is filed under the first inventory that contains it, in the order car, trail,
	/// topper, wheel, explosion, skill card; then one request is sent per type. For ["a", "b"] with
	/// a car "a" and a wheel "b", the groups are {0: [a], 3: [b]}, which sends two requests. Every
	/// sku is marked unread, even one that no inventory contains.
	/// </summary>
	public void UpdateAllInventoryItemsBySku(List<string> skus)
	{
		var allUpdateItems = new Dictionary<int, List<string>>();
		var findItem = false;

		for (int i = 0; i < skus.Count; i++)
		{
			findItem = false;
			
			if (!findItem && m_garageData != null && m_garageData.IsItemExist(skus[i]))
			{
				AddItemUpdateDictionary(ref allUpdateItems, (int) GarageDataType.Car, skus[i]);
				findItem = true;
			}
			
			if (!findItem && m_trailData != null && m_trailData.IsItemExist(skus[i]))
			{
				AddItemUpdateDictionary(ref allUpdateItems, (int) GarageDataType.Trail, skus[i]);
				findItem = true;
			}

			if (!findItem && m_topperData != null && m_topperData.IsItemExist(skus[i]))
			{
				AddItemUpdateDictionary(ref allUpdateItems, (int) GarageDataType.Topper, skus[i]);
				findItem = true;
			}
			
			if (!findItem && m_wheelData != null && m_wheelData.IsItemExist(skus[i]))
			{
				AddItemUpdateDictionary(ref allUpdateItems, (int) GarageDataType.Wheel, skus[i]);
				findItem = true;
			}
			
			if (!findItem && m_explosionData != null && m_explosionData.IsItemExist(skus[i]))
			{
				AddItemUpdateDictionary(ref allUpdateItems, (int) GarageDataType.Explosion, skus[i]);
				findItem = true;
			}

			// SkillCardData is not null-checked here, so calling this before skill cards load
			// throws.
			if (!findItem && Services.Get<SkillCardService>().SkillCardData.IsItemExist(skus[i]))
			{
				AddItemUpdateDictionary(ref allUpdateItems, (int) GarageDataType.SkillCard, skus[i]);
				findItem = true;
			}

			LocalSavedGarageData.UnreadedItemsData.AddData(skus[i]);
		}

		if (allUpdateItems != null && allUpdateItems.Count > 0)
		{
			foreach (var data in allUpdateItems)
			{
				if (data.Value != null)
				{
					RiDebug.LogColorFormat("[Update Items]", "green" ,"Update Type : {0}, item counts {1}", data.Key, data.Value.Count);
					UpdateInventoryItems(data.Key, data.Value);

					for (int i = 0; i < data.Value.Count; ++i)
					{
						RiDebug.LogColorFormat("[Update Skus]",  "green", "Update skus {0}", data.Value[i]);
					}
				}
			}
		}
	}


	/// <summary>
	/// Empty skus are ignored; a key already mapped to a null list silently drops the sku instead
	/// of replacing the list.
	/// </summary>
	private void AddItemUpdateDictionary(ref Dictionary<int, List<string>> updateDic, int type, string sku)
	{
		if (updateDic == null || string.IsNullOrEmpty(sku))
		{
			return;
		}

		if (updateDic.ContainsKey(type))
		{
			if (updateDic[type] != null)
			{
				updateDic[type].Add(sku);
			}
		}
		else
		{
			var list = new List<string>() {sku};
			updateDic.Add(type, list);
		}
	}

	public void UpdateInventoryItems(int type, List<string> skus)
	{
		if (skus != null)
		{
			ELNONEX.HTTPRequests.UpdateInventoryItem.Send(skus, type,
				OnUpdateInventoryComplete, OnUpdateInventoryFailed);
		}
	}

	private void OnUpdateInventoryFailed(int dataType)
	{
		RiDebug.LogError("OnUpdateInventoryFailed");
	}

	/// <summary>
	/// Merges the returned items into the inventory named by dataType; if that inventory is not
	/// loaded, the update is dropped.
	/// </summary>
	private void OnUpdateInventoryComplete(int dataType, GarageData data)
	{
		if (data == null)
		{
			return;
		}

		switch (dataType)
		{
			case (int) GarageDataType.Car:
				if (m_garageData != null)
				{
					m_garageData.UpdateInventoryItems(data.items);
				}
				break;
			case (int) GarageDataType.Trail:
				if (m_trailData != null)
				{
					m_trailData.UpdateInventoryItems(data.items);
				}
				break;
			case (int) GarageDataType.Topper:
				if (m_topperData != null)
				{
					m_topperData.UpdateInventoryItems(data.items);
				}
				break;
			case (int) GarageDataType.Wheel:
				if (m_wheelData != null)
				{
					m_wheelData.UpdateInventoryItems(data.items);
				}
				break;
			case (int) GarageDataType.Explosion:
				if (m_explosionData != null)
				{
					m_explosionData.UpdateInventoryItems(data.items);
				}
				break;
			case (int) GarageDataType.SkillCard:
				Services.Get<SkillCardService>().SkillCardData.UpdateInventoryItems(data.items);
				break;
		}
	}

	/// <summary>
	/// Owned cars come first, newest acquisition first, since ordering by -acquired sorts
	/// descending: acquired 200 comes before 100. Each car's owner_data is reordered in place so
	/// owner_data[0] is its newest unit, which also changes the caller's objects. Unowned cars
	/// follow in ascending level.
	/// </summary>
	public SingleCarDataRoot[] SortCars(SingleCarDataRoot[] carData)
	{
		var ownedCars = new List<SingleCarDataRoot>();
		var unownedCars = new List<SingleCarDataRoot>();
		foreach (var car in carData)
		{
			if (car.owner_data == null || car.owner_data.Length == 0)
			{
				unownedCars.Add(car);
				continue;
			}

			car.owner_data = car.owner_data.OrderBy(arg => -arg.acquired).ToArray();
			ownedCars.Add(car); 
		}


		ownedCars = ownedCars.OrderBy(arg => -arg.owner_data[0].acquired).ToList();
		unownedCars = unownedCars.OrderBy(arg => arg.data.level).ToList();
		ownedCars.AddRange(unownedCars);
		
		return ownedCars.ToArray();
	}


	/// <summary>
	/// Counts car entries with at least one owner record, so a car held three times counts once
	/// here but three times in GetPlayersCarNumber.
	/// </summary>
	public int GetNowCarCount()
	{
		var items = CurrentGarageData.items;
		var count = 0;
		for (var i = 0; i < items.Length; ++i)
		{
			if (items[i].owner_data == null || items[i].owner_data.Length == 0)
			{
				continue;
			}

			count++;

		}
		return count;
	}

	/// <summary>
	/// A selected unit id of 0 means no car is selected; in that case the first inventory item with
	/// owner records supplies its first unit.
	/// </summary>
	public void CheckEmptySelectedCarData()
	{
		var selectedCarUnitId = Services.Get<PlayerManager>().GetLocalPlayer(false).GetSelectedCarUnitId();
		if (selectedCarUnitId != 0)
		{
			return;
		}
		
		var items = CurrentGarageData.items;
		for (var i = 0; i < items.Length; ++i)
		{
			if (items[i].owner_data != null && items[i].owner_data.Length != 0)
			{
				Services.Get<MainGameDataManager>().SetSelectedCarUnitId(items[i].owner_data[0].unitId);
				break;
			}
		}
	}
	
    /// <summary>
    /// Adds the installer component if the car lacks one. An empty or default topper sku removes
    /// the topper, while an empty wheel sku leaves the current wheel as it is. Shaders are
    /// reassigned last so newly attached parts pick them up.
    /// </summary>
    public void InstallSelectedCarItem(BulletVehicle car, string selectedTopperSku, string selectedWheelSku)
    {
        var carItemInstaller = car.GetComponent<CarItemInstaller>();

        if (carItemInstaller == null)
        {
            carItemInstaller = car.gameObject.AddComponent<CarItemInstaller>();
        }

	    if (!string.IsNullOrEmpty(selectedTopperSku) && selectedTopperSku != GetDefaultTopperSku())
	    {
		    var topperItemData = Services.Get<CarResSettings>().GetTopperItemData(selectedTopperSku);
		    carItemInstaller.InstallTopper(topperItemData, null);
	    }
	    else
	    {
		    carItemInstaller.RemoveTopper();
	    }

	    if (!string.IsNullOrEmpty(selectedWheelSku))
	    {
		    var wheelItemData = Services.Get<CarResSettings>().GetWheelItemData(selectedWheelSku);
		    carItemInstaller.InstallWheel(wheelItemData, null);
	    }

        ApplyShader.ReassignShader(carItemInstaller.gameObject);
    }

    /// <summary>
    /// "wheel" becomes "Wheel" using the current culture's uppercase rule for the first char; null
    /// or empty input returns an empty string.
    /// </summary>
    public static string UppercaseFirst(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }
        return char.ToUpper(value[0]) + value.Substring(1);
    }

	/// <summary>
	/// Searches the inventories in the same order as UpdateAllInventoryItemsBySku and returns the
	/// first match.
	/// </summary>
	public SingleCarDataRoot GetInventoryBySku(string sku)
	{
		if (string.IsNullOrEmpty(sku))
		{
			return null;
		}

		// Starts from an empty root, so the null-data check below returns null when no inventory
		// held the sku.
		SingleCarDataRoot target = new SingleCarDataRoot();
		var findItem = false;

		if (!findItem && m_garageData != null && m_garageData.IsItemExist(sku))
		{
			target = m_garageData.GetItemBySku(sku);
			findItem = true;
		}
			
		if (!findItem && m_trailData != null && m_trailData.IsItemExist(sku))
		{
			target = m_trailData.GetItemBySku(sku);
			findItem = true;
		}

		if (!findItem && m_topperData != null && m_topperData.IsItemExist(sku))
		{
			target = m_topperData.GetItemBySku(sku);
			findItem = true;
		}
			
		if (!findItem && m_wheelData != null && m_wheelData.IsItemExist(sku))
		{
			target = m_wheelData.GetItemBySku(sku);
			findItem = true;
		}
			
		if (!findItem && m_explosionData != null && m_explosionData.IsItemExist(sku))
		{
			target = m_explosionData.GetItemBySku(sku);
			findItem = true;
		}

		if (!findItem && Services.Get<SkillCardService>().SkillCardData != null && Services.Get<SkillCardService>().SkillCardData.IsItemExist(sku))
		{
			target = Services.Get<SkillCardService>().SkillCardData.GetItemBySku(sku);
			findItem = true;
		}

		// A found item whose data is null is also reported as not found.
		if (target.data != null)
		{
			return target;
		}

		return null;
	}
}
