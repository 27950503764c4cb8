/*
 * Sends a store purchase receipt to the backend for fulfillment and applies what the server
 * granted. Send keeps the product id in a static field and posts the receipt with price, currency
 * and a device id. Callback checks for a server or purchase error, converts the returned change
 * strings to numbers, then takes one of two paths. A daily deal product's changes become a
 * chest-opening reward with inventory refreshes; for any other product the currency changes are
 * summed and raised as IapCurrencyVerified, which OnErrorHandled also raises with null on failure.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Chest;
using ELNONEX.Countly;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class IapFulfillPurchase
    {
        /// <summary>
        /// The request body, serialized to JSON by SendPost; the field names are the keys the
        /// server receives.
        /// </summary>
        [Serializable]
        public class RequestParams
        {
            public string       receipt;
            public string       sku;
            public string       currency;
            public float        price;
            public string       deviceId;
        }

        [Serializable]
        public class Result
        {
            public int                 code;
            public IapReceiptCheckData data;

            public void PostProcess()
            {
                // Needs data to be set; Callback reads data.error before calling this, so a reply
                // without data fails there first.
                this.data.PostProcess();
            }
        }

        [Serializable]
        public class IapReceiptCheckData
        {
            public IapSingleReceiptCheckData[] changes;
            /// <summary>
            /// Any non-null value marks a failed purchase; its content is never read.
            /// </summary>
            public object                      error;

            public void PostProcess()
            {
                // A null changes array is left as it is.
                if (changes != null)
                {
                    for (int i = 0; i < changes.Length; ++i)
                    {
                        changes[i].PostProcesss();
                    }
                }
            }
        }

        [Serializable]
        public class IapSingleReceiptCheckData
        {
            public string kind;
            public string target;
            public string data;
            public string result;
            /// <summary>
            /// Numeric forms of data and result, valid only after PostProcesss has run.
            /// </summary>
            public int    m_Data;
            public int    m_Result;

            public void PostProcesss()
            {
                // Text that is not a whole number becomes 0: 250 parses to 250, while 2.5 or an
                // empty string give 0.
                if (!Int32.TryParse(this.data, out m_Data))
                {
                    m_Data = 0;
                }
                if (!Int32.TryParse(this.result, out m_Result))
                {
                    m_Result = 0;
                }
            }
        }

        [Serializable]
        public class PurchaseFufilled
        {
            /// <summary>
            /// Totals granted by this purchase, soft currency as coins and hard currency as gold;
            /// both start at 0.
            /// </summary>
            public int coins;
            public int gold;
        }

        /// <summary>
        /// Only the last Send's product id is kept, so if two purchases are in flight, both
        /// callbacks test the later id.
        /// </summary>
        static private string m_tempProductId;

        static private void Callback(int id, string data, object userData)
        {
            Result resultData;
            if (HttpRequestError.HandleError(id, data, out resultData, OnErrorHandled))
            {
                return;
            }

            // A server-side rejection shows a purchase-failed popup whose button raises
            // IapCurrencyVerified with null, and nothing is granted locally.
            if (resultData.data.error != null)
            {
                PopupManager.Instance.LoadDialoguePopup(p_popup =>
                    {
                        p_popup.transform.SetAsLastSibling();
                        p_popup.SetTitleText(LocalizationManager.Localize((int) TextId.TITLE_PURCHASE_FAILED));
                        p_popup.SetBodyText(LocalizationManager.Localize((int) TextId.MSG_PURCHASE_FAILED));
                        p_popup.SetRightButtonCallback(() =>
                            {
                                OnErrorHandled(null);
                            }
                            );
                    }
                        );
                return;
            }

            // Must run before m_Data is read in the currency branch, where it turns the amount
            // strings into numbers.
            resultData.PostProcess();

            PurchaseFufilled iapPurchaseInfo = new PurchaseFufilled();

            iapPurchaseInfo.coins = 0;
            iapPurchaseInfo.gold = 0;

            // Daily deal purchases are presented as opening a chest rather than as a currency
            // grant.
            if (Services.Get<IAPManager>().IAPSettings.IsDailyDealProduct(m_tempProductId))
            {
                //資料轉換         
                //Cut changes
                List<ClaimChestGift.ChestGiftItemData> cut_changes = new List<ClaimChestGift.ChestGiftItemData>();

                // Each change is copied into a chest gift item with the same kind, target, data
                // and result strings.
                for (int ci = 0; ci < resultData.data.changes.Length; ++ci)
                {
                    ClaimChestGift.ChestGiftItemData cut_changeData = new ClaimChestGift.ChestGiftItemData();
                    cut_changeData.kind = resultData.data.changes[ci].kind;
                    cut_changeData.target = resultData.data.changes[ci].target;
                    cut_changeData.data = resultData.data.changes[ci].data;
                    cut_changeData.result = resultData.data.changes[ci].result;

                    cut_changes.Add(cut_changeData);

                    // The list is sorted again after every add, so its final order follows
                    // ChestGiftItemDataComparer whatever order the server used.
                    cut_changes.Sort(new ClaimChestGift.ChestGiftItemDataComparer());
                    // When several changes are skins, the last one in server order with a known
                    // car sets GachaCarId.
                    if (Card.CardUtility.GetCardContentType(cut_changeData.target) == Card.CardContentType.Skin)
                    {
                        var carInfo = Services.Get<GarageService>().GetCarInfoBySku(cut_changeData.target);
                        if (carInfo != null)
                        {
                            Services.Get<GarageService>().GachaCarId = carInfo.id;
                        }
                    }
                }

                List<string> refreshskus = new List<string>();
                for (int ri = 0; ri < cut_changes.Count; ++ri)
                {
                    refreshskus.Add(cut_changes[ri].target);
                }

                // Inventory is fetched again from the server, the starter pack purchase state is
                // cleared, and the granted SKUs are refreshed locally.
                GetInventory.Send();

                var localPlayer = Services.Get<PlayerManager>().GetLocalPlayer();
                localPlayer.SetPurchaseStarterPackIap(null);
                Services.Get<GarageService>().UpdateAllInventoryItemsBySku(refreshskus);

                //set chestInfo
                Services.Get<ChestService>().OpeningChestData = new CountdownChestData();
                Services.Get<ChestService>().OpeningChestData.sku = "chest_gold_2";

                Services.Get<EventManager>().SendEvent((int)EGameEvents.EventUnboxChestOpenBegin, cut_changes);
            }
            else
            {
                for (int i = 0; i < resultData.data.changes.Length; i++)
                {
                    // Only hard_currency and soft_currency changes count in this path; other
                    // targets are skipped.
                    if ("hard_currency" == resultData.data.changes[i].target)
                    {
                        iapPurchaseInfo.gold += resultData.data.changes[i].m_Data;
                        // Analytics receives the running total, not the single change:
                        // hard_currency changes of 100 and then 50 send 100 and then 150.
                        Services.Get<CountlyService>().SendGoldPlayerGot("purchase", iapPurchaseInfo.gold);
                    }
                    else if ("soft_currency" == resultData.data.changes[i].target)
                    {
                        iapPurchaseInfo.coins += resultData.data.changes[i].m_Data;
                        Services.Get<CountlyService>().SendCoinPlayerGot("purchase", iapPurchaseInfo.coins);
                    }
                }

                // Raised even when no currency change was found, with both totals at 0.
                Services.Get<EventManager>().SendEvent((int)EGameEvents.IapCurrencyVerified, iapPurchaseInfo);
            }

        }

        /// <summary>
        /// A null payload on IapCurrencyVerified marks failure, in contrast to the PurchaseFufilled
        /// object sent on success.
        /// </summary>
        static private void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.IapCurrencyVerified, null);
        }

        /// <summary>
        /// Sent with the session header, since isAuth is left false; the device id comes from
        /// GameUtil.GetGUID on every send, and the return value is the request id, or 0 when the
        /// request could not be built.
        /// </summary>
        static public int Send(string productId, string receipt, string currency, float price)
        {
            m_tempProductId = productId;

            RequestParams reqData = new RequestParams();

            reqData.receipt = receipt;
            reqData.sku = productId;
            reqData.currency = currency;
            reqData.price = price;
            reqData.deviceId = GameUtil.GetGUID();

            string reqUrl = "iap/fulfill/google";

            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.General, reqUrl, reqData, Callback);
        }
    }
}
