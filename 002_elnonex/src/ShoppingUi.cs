/*
 * Runs a store window that lists in-app purchase and currency-exchange packs. Show slides in the
 * title, raises the loading overlay and builds IAPSettings from the IAPManager's JSON. When
 * loading finishes, the catalog is fetched from the backend and merged into those settings, and
 * SetStore rebuilds the product grid for the type that SetType stored, so SetType has to run
 * before the reply arrives. Clicking a product opens the confirm panel, whose callback either
 * sends a currency exchange through Purchase.Send or requests a store purchase by event.
 * Completion events lower the overlay and slide in the purchase-done panel, whose button closes
 * the window.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using System;
using System.Collections.Generic;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShoppingUi : MonoBehaviour
{
    [SerializeField] private GameObject m_productPrefab;
    [SerializeField] private GameObject m_gridRoot;
    [SerializeField] private TextMeshProUGUI m_TextTitle;
    [SerializeField] private TextMeshProUGUI m_TextDescription;
    /// <summary>
    /// One confirm panel serves every product: OnProductClicked calls Setup with a fresh callback
    /// before each Show.
    /// </summary>
    [SerializeField] private ShoppingExchangeConfirmUi m_exchangeConfirmUi;
    [SerializeField] private GameObject m_slideTitle;
    /// <summary>
    /// Moved only by the tween named "MovePurchaseOk" in ShowPurchaseOkGo, which OnDestroy stops by
    /// that name.
    /// </summary>
    [SerializeField] private GameObject m_slideOkGo;
    [SerializeField] private ScBtnEffect m_purchaseDoneBtnEffect;

    /// <summary>
    /// Created in Show, filled by LoadFromJson, then extended by IntegrateServerData.
    /// CreateProducts and OnProductClicked both read their settings from it.
    /// </summary>
    private IAPSettings m_iapSettings;
    private IAPSettings.EProductType m_ShopType;
    private GameEventListener m_gameEventListener;

    /// <summary>
    /// Parsed catalog reply. A code of 0 is the only value OnGetIapDataComplete treats as success.
    /// </summary>
    private IapDataRoot m_serverData = null;
    private UIEventListener.VoidDelegate m_closeCb;
    /// <summary>
    /// Written by SetType and read when the catalog reply arrives, to choose which product list to
    /// build.
    /// </summary>
    private IAPSettings.EProductType m_type;

    void Awake()
    {
        // Created in Awake, so exchange completions reach this window for its whole lifetime.
        // OnDestroy tears it down.
        m_gameEventListener = new GameEventListener();
        // Both exchange directions share one handler, because each only needs to lower the overlay
        // and show the done panel.
        m_gameEventListener.ListenForEvent(EGameEvents.Network_CurrencyToHardExchangeDone, GetCurrencyExchangeComplete);
        m_gameEventListener.ListenForEvent(EGameEvents.Network_CurrencyToSoftExchangeDone, GetCurrencyExchangeComplete);
    }

    public void Show()
    {
        // slide in
        Hashtable tween_param = new Hashtable();
        // Tweens the title to local x 0 over 0.3 seconds from wherever it starts.
        tween_param.Add("x", 0);
        tween_param.Add("time", 0.3f);
        tween_param.Add("islocal", true);

        iTween.MoveTo(m_slideTitle, tween_param);

        // The overlay raised here stays up until OnGetIapDataComplete or a dialog button lowers
        // it.
        Services.Get < EventManager>().SendEvent(EGameEvents.UI_FakeFboLoadingWindow, true);

        // The callback passed here starts the catalog request, so server data is only merged into
        // settings that have finished loading.
        m_iapSettings = new IAPSettings(OnIapSettingsLoadingFinished);
        m_iapSettings.LoadFromJson(Services.Get<IAPManager>().m_IapSettingJsonStr);
    }

    private void OnIapSettingsLoadingFinished()
    {
        GetIapDataFromServer();
    }

    private void GetIapDataFromServer()
    {
        Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, "iap/catalog/google", OnGetIapDataComplete);
    }

    private void OnGetIapDataComplete(int id, string p_payload, object userData) {
        // UnityEngine.Object overrides Equals so that a destroyed component compares equal to
        // null. A reply that arrives after the window was destroyed is therefore dropped here.
        if (Equals(null) == true)
        {
            return;
        }

        // PostProcess runs only when the JSON parse produced an object.
        m_serverData = JsonUtility.FromJson<IapDataRoot>(p_payload);
        if (null != m_serverData)
        {
            m_serverData.PostProcess();
        }

        // Any other outcome goes to the error dialog. That dialog shows the reply code, or
        // "Unknown Error" when parsing gave null.
        if (null != m_serverData && 0 == m_serverData.code)
        {
            m_iapSettings.IntegrateServerData(m_serverData.data);

            if (IAPSettings.EProductType.Purchase == m_type)
            {
                // Real-money products need an initialized store. If it isn't initialized, the
                // current popup closes and a dialog shows InitFailureReason, and its button lowers
                // the overlay and closes this window, so no grid is built.
                if (!Services.Get<IAPManager>().m_IsInitilized)
                {
                    ManagerComponent<PopupManager>.Instance.CloseCurrentPopup();
                    ManagerComponent<PopupManager>.Instance.LoadDialogBox(delegate (DialogueBoxUI p_popup) 
                    {
                        p_popup.SetTitle(LocalizationManager.Localize(0x6e, new object[0]));
                        p_popup.SetBodyText(Services.Get <IAPManager>().InitFailureReason.ToString());
                        p_popup.SetBtnText(LocalizationManager.Localize(0x10, new object[0]));
                        p_popup.SetBtnCb(delegate 
                        {
                            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FakeFboLoadingWindow, false);
                            ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
                        });
                        p_popup.transform.SetAsLastSibling();
                    }
                    , true);
                }
                else
                {
                    SetStore(m_type);
                }
            }
            else
            {
                SetStore(m_type);
            }
        }
        else
        {
            string tempErr = string.Empty;
            if (null == m_serverData)
            {
                tempErr = "Unknown Error";
            }
            else
            {
                tempErr = m_serverData.code.ToString();
            }

            ManagerComponent<PopupManager>.Instance.LoadDialogBox(delegate (DialogueBoxUI p_popup)
           {
               p_popup.SetTitle(LocalizationManager.Localize(0x36));
               p_popup.SetBodyText(LocalizationManager.Localize(0x38) + tempErr);
               p_popup.SetBtnText(LocalizationManager.Localize(0x10));
               p_popup.SetBtnCb(delegate
               {
                   Services.Get<EventManager>().SendEvent(EGameEvents.UI_FakeFboLoadingWindow, false);
                   ManagerComponent<PopupManager>.Instance.CloseWindow(this.gameObject);
               }
               );
               p_popup.transform.SetAsLastSibling();
           }
           , true);
        }

        // Runs on every path, so the overlay is lowered even while a dialog queued above is still
        // waiting for its button.
        Services.Get<EventManager>().SendEvent(EGameEvents.UI_FakeFboLoadingWindow, false);
    }

	public void SetType(IAPSettings.EProductType p_type)
	{
		m_type = p_type;
		// The confirm panel is told the type at the same moment, so it matches the list that will
		// be built.
		m_exchangeConfirmUi.SetProductType(m_type);

		// Types other than these two leave the title and description texts as they were.
		switch (p_type)
        {
            case IAPSettings.EProductType.Exchange:
                m_TextTitle.text = LocalizationManager.Localize(307);
                m_TextDescription.text = LocalizationManager.Localize(308);
                break;

            case IAPSettings.EProductType.Purchase:
                m_TextTitle.text = LocalizationManager.Localize(309);
                m_TextDescription.text = LocalizationManager.Localize(310);
                break;
        }
	}

    void OnDestroy()
    {
        // Fires the callback from RegisterCloseCb on destruction, which covers every way the
        // window can be removed.
        if(m_closeCb != null)
            m_closeCb();

        // Stops a purchase-done slide that may still be running on the object being destroyed.
        iTween.StopByName(m_slideOkGo, "MovePurchaseOk");
        if (m_gameEventListener != null)
        {
            m_gameEventListener.Destroy();
            m_gameEventListener = null;
        }
    }

    private void CreateProducts(IAPSettings.EProductType _productType)
    {
        int count = 0;
        GameObject tempGameObj = null;

        // Today's purchase record, which is used for the daily cap below.
        PurchaseLog purchases = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.economy_purchase_log;

        if (m_iapSettings.GetCount() > 0)
        {
            List<IAPSettings.Setting>.Enumerator iter = m_iapSettings.GetIter();

            while (iter.MoveNext())
            {
                if (iter.Current.productEnumType != _productType)
                    continue;

                // Only coin-cost packs in the Purchase list are capped. They are hidden once the
                // logged soft_currency.hard_currency reaches GetMaxExchangeAmountInOneDay: with a
                // max of 500, a logged 500 hides them and 499 keeps them. A null anywhere in the
                // chain, or no purchase today, leaves them shown.
                if(iter.Current.costEnumType == IAPSettings.EItemType.Coins && 
                   iter.Current.productEnumType == IAPSettings.EProductType.Purchase)
                {
                    if ((purchases != null) && purchases.hasPurchasedToday() &&
                    (purchases.purchases != null) && (purchases.purchases.soft_currency != null) &&
                    (purchases.purchases.soft_currency.hard_currency >= m_iapSettings.GetMaxExchangeAmountInOneDay()))
                    {
                        continue;
                    }
                }

                tempGameObj = Make(iter.Current);
                tempGameObj.SetActive(true);
                // The click handler reads back the object's name, which SetupProdouct set to the
                // setting id.
                PointerEventTrigger.Get(tempGameObj).OnClickGameObj = OnProductClicked;

                GameObjectUtils.AddChild(m_gridRoot, tempGameObj);
                
                count++;
            }
        }

        // Width is computed for one more cell than the number of products shown.
        RenewGridWidth(m_gridRoot, count + 1);

       // An aspect within 0.01 of 4:3 counts as iPad. For example, 2048x1536 gives 1.3333 and
       // keeps x at 216, while 1920x1080 gives 1.778 and moves the grid to x -58 when there are
       // three or more products. Fewer than three products always sit at 216.
       float targetRatio = (float)Screen.width / (float)Screen.height;

      //ipad
       float ipadratio = (float)(4.0f / 3.0f);
       
       if(count >= 3)
       {
       if (!((targetRatio <= ipadratio + 0.01f) && ((targetRatio >= ipadratio - 0.01f))))
       {
           m_gridRoot.transform.localPosition = new Vector3(-58.0f, m_gridRoot.transform.localPosition.y, m_gridRoot.transform.localPosition.z);
       }
       else
       {
                m_gridRoot.transform.localPosition = new Vector3(216.0f, m_gridRoot.transform.localPosition.y, m_gridRoot.transform.localPosition.z);
       }
       }
       else
       {
           m_gridRoot.transform.localPosition = new Vector3(216.0f, m_gridRoot.transform.localPosition.y, m_gridRoot.transform.localPosition.z);
       }
    }
    

    private void RenewGridWidth(GameObject gridGameObj, int count)
    {
        var gridGroup = gridGameObj.GetComponent<GridLayoutGroup>();
        var gridRectTransform = gridGameObj.GetComponent<RectTransform>();
        Vector2 sizeDelta = gridRectTransform.sizeDelta;

        float pcScreenRatio = (float)Screen.width / (float)Screen.height;

        if (pcScreenRatio <= 1.3333334f + 0.01f && pcScreenRatio >= 1.3333334f - 0.01f)
        {
            // Worked example: with cellSize.x 300, spacing.x 20 and count 4, the width is 300*4 +
            // 20*3 = 1260. That becomes 1210 on 4:3 screens and 1460 (below) elsewhere.
            sizeDelta.x = gridGroup.cellSize.x * count + gridGroup.spacing.x * (count - 1) - 50.0f;
        }
        else
        {
            sizeDelta.x = gridGroup.cellSize.x * count + gridGroup.spacing.x * (count - 1) + 200.0f; ;
        }

        gridRectTransform.sizeDelta = sizeDelta;

    }

    private void ClearGridChilds()
    {
        if (m_gridRoot == null)
        {
            return;
        }

        // Destroy is deferred to the end of the frame, so childCount and the child indexes stay
        // stable while this loop runs.
        for (Int32 i = 0; i < m_gridRoot.transform.childCount; i++)
        {
            GameObject.Destroy(m_gridRoot.transform.GetChild(i).gameObject);
        }
    }

    private void OnProductClicked(GameObject sender)
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0f, 0.5f, 1f);

        // Cell names come from setting ids (see SetupProdouct). int.Parse throws on a non-numeric
        // name, so only objects built by Make can route here.
        int setting_id = int.Parse(sender.transform.name);

        IAPSettings.Setting setting = m_iapSettings.GetSetting(setting_id);

        m_exchangeConfirmUi.SetIcons(setting);

        switch(setting.productEnumType)
        {
            case IAPSettings.EProductType.Purchase:
                if(IAPSettings.EItemType.Coins == setting.costEnumType)
                {
                    // Coin-cost packs trade soft currency for hard currency through the backend
                    // rather than the store. The result arrives through
                    // Network_CurrencyToHardExchangeDone.
                    m_exchangeConfirmUi.Setup(string.Format("+{0}", setting.amount), string.Format("-{0}", setting.price), () =>
                    {
                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_FakeFboLoadingWindow, true);
                        Purchase.Send(setting.amount, Purchase.Type.SoftToHard);
                    });
                }
                else
                {
                    // Real-money packs show a dollar price. The fulfilment listener is registered
                    // before the purchase request is sent by event with the store product id.
                    m_exchangeConfirmUi.Setup(string.Format("+{0}", setting.amount), string.Format("${0}", setting.price), () =>
                    {
                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_FakeFboLoadingWindow, true);
                        m_gameEventListener.ListenForEvent(EGameEvents.Economy_IAPPurchaseFulfilled, OnPurchaseFulfilled);
                        m_exchangeConfirmUi.Hide();
                        Services.Get<EventManager>().SendEvent(EGameEvents.IAPProductPurchase, setting.productId);
                    });
                }

                m_exchangeConfirmUi.Show();

                break;

            case IAPSettings.EProductType.Exchange:
                m_exchangeConfirmUi.Setup(string.Format("+{0}", setting.amount), string.Format("-{0}", setting.price), () =>
                {
                    // When this returns true, the not-enough-bills dialog has taken over and the
                    // confirm panel stays open. The cast drops any fractional part of the price.
                    if(ManagerComponent<PopupManager>.Instance.ShowNotEnoughBillsDialogBox((int)setting.price))
                    {
                        return;
                    }

                    m_exchangeConfirmUi.Hide();

                    Services.Get<EventManager>().SendEvent(EGameEvents.UI_FakeFboLoadingWindow, true);
                    Purchase.Send(setting.amount, Purchase.Type.HardToSoft);
                });
                
                m_exchangeConfirmUi.Show();

                break;
        }
    }

    private EventResult OnPurchaseFulfilled(object evtData)
    {
        // One-shot listener: it is removed on the first fulfilment, and the next store click
        // registers it again.
        m_gameEventListener.StopListeningForEvent(EGameEvents.Economy_IAPPurchaseFulfilled);

        // Disable loading screen
        Services.Get<EventManager>().SendEvent(EGameEvents.UI_FakeFboLoadingWindow, false);

        // A null payload still lowers the overlay but skips the done panel.
        // GetCurrencyExchangeComplete follows the same rule.
        if(evtData!=null)
        {
            ShowPurchaseOkGo(true);
        }

        return null;
    }

    private EventResult GetCurrencyExchangeComplete(object args)
    {
        // Disable loading screen
        Services.Get<EventManager>().SendEvent(EGameEvents.UI_FakeFboLoadingWindow, false);

        if(args!=null){
            ShowPurchaseOkGo(true);
        }

        return null;
    }

    private void SetStore(IAPSettings.EProductType p_type)
    {
        // Old cells are removed first, so calling SetStore again does not stack duplicate
        // products.
        ClearGridChilds();

        m_ShopType = p_type;
        CreateProducts(p_type);
    }

    public void OnCloseBtnClick()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.UI_FakeFboLoadingWindow, false);
        ManagerComponent<PopupManager>.Instance.CloseWindow(this.gameObject);
    }

    public void OnPurchaseOkBtnClick()
    {
        // Clicks are ignored while the effect plays. Once it ends, the callback closes the window
        // through the same path as the close button.
        if (!m_purchaseDoneBtnEffect.m_IsShowing)
        {
            m_purchaseDoneBtnEffect.RegisterCb(() =>
            {
                OnCloseBtnClick();
            });
            m_purchaseDoneBtnEffect.ShowEffect();
        }
    }

    private void ShowPurchaseOkGo(bool p_show)
    {
        // slide in
        Hashtable tween_param = new Hashtable();
        // x 0 slides the panel in, and 1000 moves it off to the right in local space.
        tween_param.Add("x", (p_show) ? 0 : 1000f);
        tween_param.Add("time", 0.3f);
        tween_param.Add("name", "MovePurchaseOk");
        tween_param.Add("islocal", true);

        iTween.MoveTo(m_slideOkGo, tween_param);
    }

    public void RegisterCloseCb(UIEventListener.VoidDelegate p_cb)
    {
        // Only one close callback is kept, so a later registration replaces an earlier one.
        m_closeCb = p_cb;
    }

    #region product making
    public GameObject Make(IAPSettings.Setting setting)
    {
        GameObject prefab = null;

        // The clone starts with the prefab's active state. CreateProducts activates it and parents
        // it under the grid.
        prefab = Instantiate(m_productPrefab) as GameObject;     
                     
        SetupProdouct(prefab, setting);

        return prefab;
    }

    void SetupProdouct(GameObject gameObj, IAPSettings.Setting setting)
    {

        if (gameObj != null)
        {
            // This id-as-name is what OnProductClicked parses to find the setting again.
            gameObj.name = setting.id.ToString();

            SetTopIconWithText(gameObj, setting);
            SetBottomIconWithText(gameObj, setting);
            SetProductBackground(gameObj, setting);
        }
    }

    private void SetTopIconWithText(GameObject gameObj, IAPSettings.Setting setting)
    {
        IconWithText iconWithText = GameObjectUtils.GetChildComponentByPath<IconWithText>(gameObj, "TopIconWithText");

        if(iconWithText != null){

            switch (setting.productEnumType)
            {
                case IAPSettings.EProductType.Exchange:
                case IAPSettings.EProductType.Purchase:
                    iconWithText.SetIconSprite(setting.purchaseEnumType);
                    iconWithText.SetText(setting.amount.ToString());
                    break;
            }
        }
        else{
            RiDebug.LogError("Unable to find TopIconWithText");
        }
    }

    private void SetBottomIconWithText(GameObject gameObj, IAPSettings.Setting setting)
    {
        IconWithText iconWithText = GameObjectUtils.GetChildComponentByPath<IconWithText>(gameObj, "BottomIconWithText");

        iconWithText.SetIconSprite(setting.costEnumType);

        // Only real-money packs (Purchase with no cost item) get the "$ " prefix: a price of 4.99
        // shows "$ 4.99". Coin and exchange costs show the bare number.
        if(IAPSettings.EProductType.Purchase == setting.productEnumType && IAPSettings.EItemType.None == setting.costEnumType)
        {
            iconWithText.SetText(string.Format("$ {0}", setting.price));
        }
        else
        {
            iconWithText.SetText(setting.price.ToString());
        }
    }

    private void SetProductBackground(GameObject gameObj, IAPSettings.Setting setting)
    {
        GameObject backgroundGameObj = GameObjectUtils.FindChildByPath(gameObj, "ImageBackground");
        Image image = backgroundGameObj.GetComponent<Image>();
        // The sprite is looked up by the setting's background name inside its atlas.
        image.sprite = Services.Get<ResourceManager>().LoadSprite(setting.imageBackground, setting.imageAtlas);
    }


    private void SetupProductPurchase(GameObject gameObj, IAPSettings.Setting setting)
    {
	    Product product = null;
		
		if(Services.Get<IAPManager>().m_IsInitilized)
		{
			product = Services.Get<IAPManager>().IAPController.products.WithID(setting.productId);
		}
		
        if (gameObj != null)
		{
            GameObject priceGameObj = GameObjectUtils.FindChildByPath(gameObj, "Button/ImageCurrency/Text");
		    TextMeshProUGUI priceText = priceGameObj.GetComponent<TextMeshProUGUI>();
		
		    // Shows the store's localized price when the store is initialized and knows the
		    // product id, and "-" otherwise.
		    priceText.text = (product == null) ? string.Format("-", setting.price) : string.Format("${0}", product.metadata.localizedPrice);

            GameObject backgroundGameObj = GameObjectUtils.FindChildByPath(gameObj, "ImageBackground");
            Image image = backgroundGameObj.GetComponent<Image>();
            image.sprite = Services.Get<ResourceManager>().LoadSprite(setting.imageBackground, setting.imageAtlas);
        }
	}


    #endregion product making
}
